using System;
using System.Data;
using DAL_MinolinWS;

namespace DALExample
{
    /// <summary>
    /// Runs the SQL given on the command line through SQLHelper.GetDataset and prints each table's
    /// rows, one line a row.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (SQLHelper objHelper = new SQLHelper())
            {
                DataSet objDs = objHelper.GetDataset(string.Join(" ", args), CommandType.Text, false);
                foreach (DataTable objTable in objDs.Tables)
                {
                    Console.WriteLine("-- " + objTable.TableName);
                    foreach (DataRow objRow in objTable.Rows)
                    {
                        Console.WriteLine(string.Join(" | ", objRow.ItemArray));
                    }
                }
            }
        }
    }
}
