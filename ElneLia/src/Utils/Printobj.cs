/*
 * Prints an object's public state to the console by reflection. A value type gets its ToString()
 * line followed by each public field, and anything else gets each public property, written as "
 * name:value" pairs on one line.
 */
using System;
using System.Reflection;

namespace ElneLia.Utils
{
    public class Printobj 
    {
        public static void PrintInfo(object obj)
        {
            Type objectType = obj.GetType();
     
            PropertyInfo[] properties = objectType.GetProperties();

            string objectInfo = "";
            // A null obj throws at GetType(), and member values that are null print nothing after
            // the colon.
            if (objectType.IsValueType == true)
            {
                Console.WriteLine(" " + obj.ToString());

                foreach (FieldInfo proper in objectType.GetFields())
                {
                    objectInfo += " " + proper.Name + ":" + proper.GetValue(obj)?.ToString();
                }
            }
            else
            {
                foreach (PropertyInfo proper in properties)
                {
                    objectInfo += " " + proper.Name + ":" + proper.GetValue(obj, null)?.ToString();
                }
            }
            Console.WriteLine(objectInfo);
        }
    }
}
