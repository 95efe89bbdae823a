using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace StaticData
{
    /// <summary>
    /// The static tables the game reads, each keyed by its id column. Init loads them from
    /// data/&lt;table&gt;.tsv beside the build output.
    /// </summary>
    public class Data
    {
        public Dictionary<int, weapon> weapon;
        public Dictionary<int, bullet> bullet;
        public Dictionary<int, vehicle> vehicle;
        public Dictionary<int, interactor> interactor;
        public Dictionary<int, text> text;


        public void Init()
        {
            weapon = Load<weapon>("weapon");
            bullet = Load<bullet>("bullet");
            vehicle = Load<vehicle>("vehicle");
            interactor = Load<interactor>("interactor");
            text = Load<text>("text");
        }


        /// <summary>
        /// Reads one tab-separated table: the first line names the columns, every further line is
        /// a row. Each cell fills the row field named by its column; an empty cell gives a Variant
        /// marked null.
        /// </summary>
        private static Dictionary<int, T> Load<T>(string strTable) where T : new()
        {
            string[] arLines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "data", strTable + ".tsv"));
            string[] arColumns = arLines[0].Split('\t');
            Dictionary<int, T> table = new Dictionary<int, T>();

            for (int i = 1; i < arLines.Length; i++)
            {
                string[] arCells = arLines[i].Split('\t');
                T row = new T();

                for (int c = 0; c < arColumns.Length; c++)
                {
                    FieldInfo field = typeof(T).GetField(arColumns[c]);
                    // The parameterless Variant starts marked null; setting Value clears the mark.
                    object variant = Activator.CreateInstance(field.FieldType);
                    if (arCells[c].Length > 0)
                    {
                        Type tValue = field.FieldType.GetGenericArguments()[0];
                        field.FieldType.GetProperty("Value").SetValue(variant,
                            Convert.ChangeType(arCells[c], tValue, CultureInfo.InvariantCulture));
                    }
                    field.SetValue(row, variant);
                }

                table.Add(((Sql2Cs.Variant<int>)typeof(T).GetField("id").GetValue(row)).Value, row);
            }

            return table;
        }
    }
}
