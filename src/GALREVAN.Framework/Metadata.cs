using System.Collections.Generic;

namespace GALREVAN.Framework.Entities.Metadata
{
    /// <summary>
    /// Trường Metadata của module
    /// </summary>
    public class MetaField
    {
        public string FieldName { get; set; }

        /// <summary>
        /// A single string. GetModuleSetting converts it to the property's type.
        /// </summary>
        public string FieldValues { get; set; }

        /// <summary>
        /// Read by GetMetaFieldTexts and GetMetaFieldValueTexts.
        /// </summary>
        public string FieldValueTexts { get; set; }

        public List<MetaKeyValue> FieldSelectionValues { get; set; }
    }

    /// <summary>
    /// Giá trị lựa chọn của trường Metadata
    /// </summary>
    public class MetaKeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
