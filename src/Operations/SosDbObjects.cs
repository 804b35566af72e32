/*
 * Supplies raw table and column names for building SQL text, as DataSetManipulationLanguageBuilder
 * does. Each subclass's Ref is a table name and its other constants are columns. The inherited
 * Select and Delete match the builder's statement names, so builder[sos_Operation.Select] reaches
 * the statement that Select.Columns started.
 */
namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// A table of the SOS database: Ref is its name, the constants its columns; Select and Delete
    /// name the statements the builders make on it.
    /// </summary>
    public abstract class SosDbObject
    {
        public const string Select = "Select";
        public const string Delete = "Delete";
    }

    /// <summary>
    /// Abstract and made only of constants, so it is never instantiated; its strings go into SQL
    /// text exactly as written.
    /// </summary>
    public abstract class sos_Operation : SosDbObject
    {
        public const string Ref = "Sos_Operation";
        public const string Id = "Id";
        public const string LclOperationNro = "LclOperationNro";
        public const string TransDate = "TransDate";
        public const string Amount = "Amount";
        public const string OriginPersonId = "OriginPersonId";
        public const string OriginPersonTypeId = "OriginPersonTypeId";
        public const string OriginPersonSubtypeId = "OriginPersonSubtypeId";
        public const string BeneficiaryPersonId = "BeneficiaryPersonId";
        public const string BeneficiaryPersonTypeId = "BeneficiaryPersonTypeId";
        public const string BeneficiaryPersonSubtypeId = "BeneficiaryPersonSubtypeId";
        public const string IncludeTransactionInSurveilance = "IncludeTransactionInSurveilance";
        public const string RecordedDate = "RecordedDate";
        public const string CreationTime = "CreationTime";
    }

    public abstract class sos_Alert : SosDbObject
    {
        public const string Ref = "Sos_Alert";
        public const string Id = "Id";
        public const string RefersToOperationId = "RefersToOperationId";
        public const string TipoAlertaVigentesCompleto = "TipoAlertaVigentesCompleto";
    }

    /// <summary>
    /// This table and the three after it share the column name OperationId, so the same condition
    /// on OperationId fits each of them.
    /// </summary>
    public abstract class sos_OperationAttribute : SosDbObject
    {
        public const string Ref = "Sos_OperationAttribute";
        public const string OperationId = "OperationId";
    }

    public abstract class sos_OperationalAlert : SosDbObject
    {
        public const string Ref = "Sos_OperationalAlert";
        public const string OperationId = "OperationId";
    }

    public abstract class sos_SubAcumulator : SosDbObject
    {
        public const string Ref = "Sos_SubAcumulator";
        public const string OperationId = "OperationId";
    }

    public abstract class sos_Acumulator : SosDbObject
    {
        public const string Ref = "Sos_Acumulator";
        public const string OperationId = "OperationId";
    }
}
