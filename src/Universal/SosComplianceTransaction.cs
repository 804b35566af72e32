using System.ComponentModel;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// The business entity of an imported transaction of a person.
    /// </summary>
    [DisplayName("Transacciones de personas")]
    public class SosComplianceTransactionPerson
    {
    }

    /// <summary>
    /// The business entity of an imported transaction of other kinds.
    /// </summary>
    [DisplayName("Otras transacciones")]
    public class SosComplianceTransactionOthers
    {
    }
}
