/*
 * Ties the shared operations service base to the Sgr business: the Business property always
 * returns SosBusinesses.Sgr.
 */
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Sgr {
	public class SgrOperationsService : OperationsServiceBase {

		public SgrOperationsService() : base() {
		}

		public override SosBusinesses Business {
			get { return SosBusinesses.Sgr; }
		}

	}
}
