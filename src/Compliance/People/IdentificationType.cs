using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// A type of identification document (a descriptive). DestinationCodeLetter holds the letters
    /// of the destinations it is used for; Stated marks those offered for beneficiaries.
    /// </summary>
    public class IdentificationType : Descriptive
    {
        public string DestinationCodeLetter { get; set; }

        public bool? Stated { get; set; }

        public string ExternalCode { get; set; }
    }
}
