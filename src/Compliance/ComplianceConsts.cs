namespace Peltafen.Compliance
{
    public static class ComplianceConsts
    {
        /// <summary>
        /// True only in the builds the developer makes for himself, which check more.
        /// </summary>
        public const bool ManufacturerIsDeveloper = false;
    }
}
