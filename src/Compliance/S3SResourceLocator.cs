namespace Peltafen.Compliance
{
    /// <summary>
    /// Names a resource by its appearance and name, e.g. Personalizado/AcumulatorsPersonInformationService.
    /// </summary>
    public class S3SResourceLocator
    {
        public enum Appearance
        {
            Personalizado
        }

        public S3SResourceLocator(Appearance appearance, string name)
        {
            Kind = appearance;
            Name = name;
        }

        public Appearance Kind { get; }

        public string Name { get; }

        public override string ToString() => $"{Kind}/{Name}";
    }
}
