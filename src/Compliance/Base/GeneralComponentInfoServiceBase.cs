namespace Peltafen.Compliance.Base
{
    public abstract class GeneralComponentInfoServiceBase
    {
        /// <summary>
        /// Prefix of the base concept id of an accumulator copied from a base model: the prefix and
        /// the id of the accumulator it comes from.
        /// </summary>
        public const string BaseConceptAcumulator = "ACUM";
    }
}
