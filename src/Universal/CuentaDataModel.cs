using System;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.People;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// A captured account with its holder (Persona) and, when it has one, its beneficiary.
    /// </summary>
    public class CuentaDataModel : DataModel
    {
        public string Numero { get; set; }
        public string TipoCuenta { get; set; }
        public DateTime? Apertura { get; set; }
        public decimal? Saldo { get; set; }
        public string Clasificacion { get; set; }
        public int EmpresaId { get; set; }
        public PersonDataModel Persona { get; set; }
        public PersonDataModel Beneficiario { get; set; }
    }

    /// <summary>
    /// A person's link to an account, in the role Relationship names.
    /// </summary>
    public class SosCuentaPersonDataModel : DataModel
    {
        public long Id { get; set; }
        public long SosCuentaId { get; set; }
        public long PersonId { get; set; }
        public bool IsOwner { get; set; }
        public decimal? PorcentajePropiedad { get; set; }
        public string Relationship { get; set; }
    }
}
