namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// The lower-case names some callers read a catalog item's id and description by. They are
    /// extension members so that the entities keep a single Id property.
    /// </summary>
    public static class CatalogItemExtensions
    {
        extension(Descriptive descriptive)
        {
            public long id => descriptive.Id;

            public string descripcion => descriptive.Nombre;
        }

        extension(Empresa empresa)
        {
            public int id => empresa.Id;

            public string descripcion => empresa.Nombre;
        }
    }
}
