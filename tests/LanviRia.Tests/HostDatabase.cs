/*
 * Creates a new host database file and runs parameterized SQL on the connection that CobraMain
 * then holds. CreateFresh has to come first, since every query helper builds its command on
 * CobraMain.Connection. Values are bound in order as @p0, @p1 and so on, with null sent as SQL
 * NULL.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Cobra.Common;

namespace LanviRia.Tests
{
    // test helper: a fresh host database (the Cobra.Common stand-in's) in a temp folder, and plain SQL on it
    public static class HostDatabase
    {
        // creates the database from the schema (with the sample data if asked) and makes CobraMain use it
        public static string CreateFresh(bool aSampleData = false)
        {
            // A GUID-named folder per call gives each test its own file.
            string myDir = Path.Combine(Path.GetTempPath(), "lanviria-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(myDir);
            string myFile = Path.Combine(myDir, "host.db");
            CobraMain.OpenDatabase(myFile, aSampleData);
            return myFile;
        }

        public static int AddAddress(string aMail1, string aMail2 = null, string aVorname = null, string aNachname = null, string aCompany = null)
        {
            // Both statements run in one command; ExecuteScalar returns SQLite's
            // last_insert_rowid, which is the new record's ID. Omitted names are stored as NULL.
            return Convert.ToInt32(Scalar("INSERT INTO ADDRESSES (EMail1, EMail2, Vorname, Nachname, Company) VALUES (@p0, @p1, @p2, @p3, @p4); SELECT last_insert_rowid();",
                aMail1, aMail2, aVorname, aNachname, aCompany));
        }

        public static List<string> KeywordsOf(int anAddressID)
        {
            // Returns the keyword texts sorted alphabetically, or an empty list for a record
            // without keywords.
            return Column("SELECT K.TEXT FROM ADDRESS_KEYWORDS A JOIN KEYWORDS K ON K.ID = A.KEYWORDID WHERE A.ADDRESSID = @p0 ORDER BY K.TEXT", anAddressID);
        }

        public static List<string> QueriedIDs()
        {
            return Column("SELECT QUERIED_ID FROM QUERYTABLE ORDER BY QUERIED_ID");
        }

        public static object Scalar(string aSql, params object[] aValues)
        {
            using (DbCommand myCommand = Command(aSql, aValues))
            {
                return myCommand.ExecuteScalar();
            }
        }

        // the first column of every row, as text
        public static List<string> Column(string aSql, params object[] aValues)
        {
            List<string> myValues = new List<string>();
            using (DbCommand myCommand = Command(aSql, aValues))
            using (DbDataReader myReader = myCommand.ExecuteReader())
            {
                while (myReader.Read())
                {
                    // A NULL column comes back as "" through Convert.ToString.
                    myValues.Add(Convert.ToString(myReader.GetValue(0)));
                }
            }
            return myValues;
        }

        private static DbCommand Command(string aSql, object[] aValues)
        {
            DbCommand myCommand = CobraMain.Connection.CreateCommand();
            myCommand.CommandText = aSql;
            // The i-th value binds to "@p" + i: values ("a", null) give @p0 = "a" and @p1 = NULL,
            // so the SQL must use exactly those names.
            for (int i = 0; i < aValues.Length; i++)
            {
                DbParameter myParameter = myCommand.CreateParameter();
                myParameter.ParameterName = "@p" + i;
                myParameter.Value = aValues[i] ?? DBNull.Value;
                myCommand.Parameters.Add(myParameter);
            }
            return myCommand;
        }
    }
}
