/*
 * Ties the shared operations service base to the Psp business: the Business property always
 * returns SosBusinesses.Psp.
 */
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Psp {
	public class PspOperationsService : OperationsServiceBase {

		public PspOperationsService() : base() {
		}

		public override SosBusinesses Business {
			get { return SosBusinesses.Psp; }
		}

	}
}
