/*
 * Lists an object's public instance fields by reflection, inherited ones included;
 * JDataInfo.IsValid filters this list for its [Column] fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zensator
{
    public static class JReflection
    {
        /// <summary>
        /// The public instance fields.
        /// </summary>
        public static List<FieldInfo> FindAllFields(object obj)
        {
            return obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).ToList();
        }
    }
}
