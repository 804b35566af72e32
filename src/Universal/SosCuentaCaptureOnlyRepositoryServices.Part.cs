/*
 * Property-injected repositories for the account capture: accounts, descriptives and companies,
 * the last one with ABP's default int key.
 */
using Abp.Domain.Repositories;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Universal
{
    public partial class SosCuentaCaptureOnlyRepositoryServices
    {
        public IRepository<SosCuenta, long> SosCuentaRepository { get; set; }

        public IRepository<Descriptive, long> DescriptiveRepository { get; set; }

        public IRepository<Empresa> EmpresaRepository { get; set; }
    }
}
