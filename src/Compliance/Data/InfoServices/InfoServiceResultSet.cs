using System.Collections.Generic;

namespace Peltafen.Compliance.Data.InfoServices
{
    /// <summary>
    /// The sections an information service gives.
    /// </summary>
    public class InfoServiceResultSet
    {
        public List<InfoServiceResultSection> Sections { get; set; }

        /// <summary>
        /// Where the appearance the sections are shown with is found (set by TransformResult).
        /// </summary>
        public string Appearance { get; set; }

        /// <summary>
        /// Makes the result ready to be shown: it takes the appearance the parameters locate.
        /// </summary>
        public void TransformResult(TransformParams transformParams)
        {
            Appearance = transformParams.ResourceLocator.ToString();
        }
    }

    public class InfoServiceResultSection
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool HasSeveralItems { get; set; }

        public List<DataModelField> BasicFields { get; set; }

        /// <summary>
        /// The columns the section's fields are shown in, when shown as a table.
        /// </summary>
        public DataModel MainColumnModel { get; set; }
    }

    public class DataModelField
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class DataModel
    {
        public List<DataModelColumn> Columns { get; set; }
    }

    public class DataModelColumn
    {
        public string Title { get; set; }

        public int Width { get; set; }
    }
}
