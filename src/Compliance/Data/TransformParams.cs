namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// How a result is transformed: the resource it is shown with.
    /// </summary>
    public class TransformParams
    {
        public TransformParams(S3SResourceLocator resourceLocator)
        {
            ResourceLocator = resourceLocator;
        }

        public S3SResourceLocator ResourceLocator { get; }
    }
}
