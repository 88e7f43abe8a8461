/*
 * Serializes .NET objects into a JavaScript-style literal built up in a StringBuilder. ToJSON
 * chooses a form by runtime type and recurses into array elements. PropsFieldsToJSON writes public
 * readable properties and then public fields as 'name':value pairs, each value going back through
 * ToJSON. Strings and names are wrapped in single quotes, so the output follows JavaScript object
 * literal syntax rather than strict JSON.
 */
using System;
using System.Text;
using System.Reflection;

namespace JsonHelper
{
    /// <summary>
    ///  To Json格式
    /// </summary>
    public class ToJson
    {
        /// <summary>
        /// The class has only static members, so no instances are made.
        /// </summary>
        private ToJson()
        {
        }

        public   static void ToJSON(ref StringBuilder sb, object o)
        {
            if (o == null)
                sb.Append("null");
            else
            {
                Type type = o.GetType();

                // Arrays are checked first so that each element, whatever its type, is written
                // recursively; for example, int[]{1,2} gives [1,2].
                if (type.IsArray)
                {
                    Array array = (Array)o;
                    sb.Append("[");
                    for (int i = 0; i < array.Length; i++)
                    {
                        ToJSON(ref sb, array.GetValue(i));
                        if (i < array.Length - 1)
                            sb.Append(",");
                    }
                    sb.Append("]");
                }
                else if (type == typeof(byte))
                    sb.Append(((byte)o).ToString());
                else if (type == typeof(sbyte))
                    sb.Append(((sbyte)o).ToString());
                else if ((type == typeof(short)) ||
                            (type == typeof(int)) ||
                            (type == typeof(long)) ||
                            (type == typeof(ushort)) ||
                            (type == typeof(uint)) ||
                            (type == typeof(ulong)))
                {
                    sb.Append(o.ToString());
                }
                else if (type == typeof(bool))
                    sb.Append(o.ToString().ToLower());
                else if ((type == typeof(double)) ||
                            (type == typeof(decimal)) ||
                            (type == typeof(float)))
                    sb.Append(o.ToString().Replace(",", "."));
                else if ((type == typeof(string)) || (type == typeof(char)))
                    sb.Append("'" + o.ToString().Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace("'", "\\'") + "'");
                else if (type == typeof(Guid))
                    sb.Append("'" + o.ToString() + "'");
                else if (type == typeof(DateTime))
                    sb.Append("'" + ((DateTime)o).ToString("s") + "'");
                else if (type.IsEnum)
                    sb.Append("'" + o.ToString() + "'");
                else if (type.IsSerializable)
                {
                    sb.Append("{");
                    PropsFieldsToJSON(ref sb, o);
                    sb.Append("}");
                }
                else
                    sb.Append("'" + o.ToString().Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace("'", "\\'") + "'");
            }
        }

        public static void PropsFieldsToJSON(ref StringBuilder sb, object o)
        {
            PropsFieldsToJSON(ref sb, o, false);
        }

        /// <summary>
        /// 加入分隔符
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="o"></param>
        /// <param name="writeSeperator"></param>
        public static void PropsFieldsToJSON(ref StringBuilder sb, object o, bool writeSeperator)
        {
            // writeSeperator is for appending to an object that already has members: it puts a
            // comma before the first member written.
            bool writed = false;
            PropertyInfo[] props = o.GetType().GetProperties();
            for (int p = 0; p < props.Length; p++)
            {
                if (!props[p].CanRead)
                    continue;
                if (p == 0)
                {
                    if (writeSeperator)
                        sb.Append(",");
                }
                writed = true;
                sb.Append("'" + props[p].Name + "':");
                try
                {
                    // A getter that throws, or an indexed property that needs arguments, is
                    // written as null instead of stopping the serialization.
                    ToJSON(ref sb, props[p].GetValue(o, new object[0]));
                }
                catch (Exception)
                {
                    sb.Append("null");
                }
                if (p < props.Length - 1)
                    sb.Append(",");
            }

            // Fields follow the properties, with a comma between the two groups when any property
            // was written.
            FieldInfo[] fields = o.GetType().GetFields();
            for (int f = 0; f < fields.Length; f++)
            {
                if (f == 0)
                    if (writed || writeSeperator)
                        sb.Append(",");
                sb.Append("'" + fields[f].Name + "':");
                ToJSON(ref sb, fields[f].GetValue(o));
                if (f < fields.Length - 1)
                    sb.Append(",");
            }
        }
    }
}
