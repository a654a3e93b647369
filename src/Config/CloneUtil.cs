using System.Reflection;

namespace NORROLIO.Config
{
    public static class CloneUtil
    {
        /// <summary>
        /// Copies every public property that source can read and target can write, so target
        /// keeps its identity and its event handlers.
        /// </summary>
        public static void CopyObject(object source, object target)
        {
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo targetProperty = target.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                if (property.CanRead && targetProperty != null && targetProperty.CanWrite
                    && property.GetIndexParameters().Length == 0)
                {
                    targetProperty.SetValue(target, property.GetValue(source, null), null);
                }
            }
        }
    }
}
