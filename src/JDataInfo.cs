using System;
using System.Globalization;
using System.Linq;
using FlexFramework.Excel;

namespace Zensator
{
    /// <summary>
    /// Base of a data table row. Its [Column] fields are read from an Excel sheet.
    /// </summary>
    [Serializable]
    public class JDataInfo
    {
        /// <summary>
        /// A blank row, with every [Column] field at its default, is not valid; it ends a sheet.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                return JReflection.FindAllFields(this)
                    .Where(f => f.IsDefined(typeof(ColumnAttribute), true))
                    .Any(f => !IsDefault(f.GetValue(this)));
            }
        }

        static bool IsDefault(object value)
        {
            return value == null || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())));
        }

        /// <summary>
        /// Turns a cell's text into the field's type; float[] is read from comma-separated numbers.
        /// Empty text gives null, which leaves the field at its default.
        /// </summary>
        public virtual object AutoConvert(Type type, string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(float[])) return text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Called on every row after a table is loaded.
        /// </summary>
        public virtual void OnDeserialized()
        {
        }
    }
}
