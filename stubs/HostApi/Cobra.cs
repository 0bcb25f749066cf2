/*
 * Stand-in for the host CRM's API Cobra.Common: the service container, the default unit of work
 * with its query table, the address field catalogue, address/contact/keyword records, the user
 * management and the grid controller, all over one SQLite database made from schema.sql (and
 * sample.sql) beside this file. Only the members the plug-in calls, plus OpenDatabase and
 * Connection for the host program stand-in and the tests.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using Cobra.Common.Database;
using Cobra.Common.Database.BusinessObjects.Data;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using Cobra.Common.GridControls;
using Cobra.Common.GridControls.Interfaces;
using Cobra.Common.UserManagement;
using DevExpress.Xpo;
using Mono.Data.Sqlite;

namespace Cobra.Common
{
    public static class CobraMain
    {
        private static readonly HostContainer myContainer = new HostContainer();

        public static Form MainWindow { get; set; }
        public static HostContainer Container { get { return myContainer; } }
        public static UnitOfWorkProvider UnitOfWorkProvider { get; private set; }
        // the open database, for the host program and tests
        public static DbConnection Connection { get; private set; }

        // opens the database file, creating it from schema.sql (and sample.sql) when it is missing,
        // and registers the host services over it
        public static void OpenDatabase(string aFile, bool aSampleData = true)
        {
            if (Connection != null)
            {
                Connection.Dispose();
            }
            bool myIsNew = !File.Exists(aFile);
            SqliteConnection myConnection = new SqliteConnection("Data Source=" + aFile + ";Version=3;");
            myConnection.Open();
            Connection = myConnection;
            UnitOfWorkProvider = new UnitOfWorkProvider(new HostUnitOfWork(myConnection));
            if (myIsNew)
            {
                RunScript("schema.sql");
                if (aSampleData)
                {
                    RunScript("sample.sql");
                }
            }
            TableInfo.Addresses = TableInfo.Read(myConnection, "ADDRESSES");
            TableInfo.Contacts = TableInfo.Read(myConnection, "CONTACTS");
            Container.Register<IUserManagement>(new UserManager());
            Container.Register<IKeywordManager>(new KeywordManager(myConnection));
            Container.Register<IGridController>(new GridController());
        }

        private static void RunScript(string aName)
        {
            using (Stream myStream = typeof(CobraMain).Assembly.GetManifestResourceStream(aName))
            using (StreamReader myReader = new StreamReader(myStream))
            {
                UnitOfWorkProvider.DefaultUnitOfWork.ExecuteNonQuery(myReader.ReadToEnd());
            }
        }
    }

    // the host's service container
    public class HostContainer
    {
        private readonly Dictionary<Type, object> myServices = new Dictionary<Type, object>();

        public void Register<T>(T aService)
        {
            myServices[typeof(T)] = aService;
        }

        public T ResolveType<T>()
        {
            object myService;
            if (!myServices.TryGetValue(typeof(T), out myService))
            {
                throw new InvalidOperationException("Dienst nicht registriert: " + typeof(T).Name);
            }
            return (T)myService;
        }
    }
}

namespace Cobra.Common.Database
{
    public class UnitOfWorkProvider
    {
        internal UnitOfWorkProvider(HostUnitOfWork aDefault)
        {
            DefaultUnitOfWork = aDefault;
        }

        public HostUnitOfWork DefaultUnitOfWork { get; private set; }
    }

    // the host's default unit of work, which knows the table of queried address IDs
    public class HostUnitOfWork : UnitOfWork
    {
        internal HostUnitOfWork(SqliteConnection aConnection) : base(aConnection)
        {
        }

        public string QueryTableName { get { return "QUERYTABLE"; } }
    }
}

namespace Cobra.Common.Database.Data
{
    [Persistent("ADDRESSES")]
    public class Address : PersistentBase
    {
        public Address(UnitOfWork aSession) : base(aSession)
        {
        }

        public int ID { get { return GetMemberValue<int>("ID"); } }
    }

    // an address record read field by field
    public class AddressView : Address
    {
        public AddressView(UnitOfWork aSession) : base(aSession)
        {
        }

        public object GetValue(FieldInfo aField)
        {
            return GetMemberValue(aField.LogicalName);
        }
    }
}

namespace Cobra.Common.Database.BusinessObjects.Data
{
    // a contact entry (SUPERID = address ID)
    [Persistent("CONTACTS")]
    public class Contact : PersistentBase
    {
        public Contact(UnitOfWork aSession) : base(aSession)
        {
        }
    }

    public class Keyword
    {
        internal Keyword(int anID, string aText)
        {
            ID = anID;
            Text = aText;
        }

        public int ID { get; private set; }
        public string Text { get; private set; }
    }
}

namespace Cobra.Common.Database.Interfaces
{
    public enum KeywordCreation
    {
        OnlyCreateAsNeeded
    }

    public enum AddressScope
    {
        Local
    }

    public interface IKeywordManager
    {
        bool AutoCommit { get; set; }
        Keyword FindKeyword(string aText, KeywordCreation aCreation, bool aRefresh);
        void AddKeyword(int aKeywordID, AddressScope aScope);
    }

    // keywords and their assignment to the bound address; each assignment is written at once
    public class KeywordManager : IKeywordManager
    {
        private readonly SqliteConnection myConnection;
        private int? myAddressID;

        internal KeywordManager(SqliteConnection aConnection)
        {
            myConnection = aConnection;
        }

        public bool AutoCommit { get; set; }

        // binds the manager to the address whose keywords it changes
        public void Bind(int anAddressID)
        {
            myAddressID = anAddressID;
        }

        // the stand-in keeps no cache, so aRefresh changes nothing
        public Keyword FindKeyword(string aText, KeywordCreation aCreation, bool aRefresh)
        {
            object myID = Scalar("SELECT ID FROM KEYWORDS WHERE TEXT = @p0", aText);
            if (myID == null)
            {
                myID = Scalar("INSERT INTO KEYWORDS (TEXT) VALUES (@p0); SELECT last_insert_rowid();", aText);
            }
            return new Keyword(Convert.ToInt32(myID), aText);
        }

        public void AddKeyword(int aKeywordID, AddressScope aScope)
        {
            if (myAddressID == null)
            {
                throw new InvalidOperationException("Keine Adresse gebunden.");
            }
            if (Scalar("SELECT 1 FROM ADDRESSES WHERE ID = @p0", myAddressID) == null)
            {
                throw new DevExpress.Xpo.Exceptions.CannotLoadObjectsException("Adresse " + myAddressID + " nicht gefunden.");
            }
            if (Scalar("SELECT 1 FROM ADDRESS_KEYWORDS WHERE ADDRESSID = @p0 AND KEYWORDID = @p1", myAddressID, aKeywordID) != null)
            {
                throw new InvalidOperationException("Cannot insert duplicate key: address " + myAddressID + " already has keyword " + aKeywordID);
            }
            Scalar("INSERT INTO ADDRESS_KEYWORDS (ADDRESSID, KEYWORDID) VALUES (@p0, @p1)", myAddressID, aKeywordID);
        }

        private object Scalar(string aSql, params object[] aValues)
        {
            using (SqliteCommand myCommand = new SqliteCommand(aSql, myConnection))
            {
                for (int i = 0; i < aValues.Length; i++)
                {
                    myCommand.Parameters.AddWithValue("@p" + i, aValues[i]);
                }
                return myCommand.ExecuteScalar();
            }
        }
    }
}

namespace Cobra.Common.Database.Schema
{
    [Flags]
    public enum MemberOfField
    {
        None = 0,
        EMail = 1
    }

    public class FieldInfo
    {
        public string LogicalName { get; internal set; }
        public string DisplayName { get; internal set; }
        public MemberOfField Membership { get; internal set; }
    }

    // a table and its fields, read from the FIELDINFO catalogue
    public class TableInfo
    {
        public static TableInfo Addresses { get; internal set; }
        public static TableInfo Contacts { get; internal set; }

        public string LogicalName { get; private set; }
        public List<FieldInfo> FieldCollection { get; private set; }

        internal static TableInfo Read(SqliteConnection aConnection, string aTable)
        {
            TableInfo myTable = new TableInfo { LogicalName = aTable, FieldCollection = new List<FieldInfo>() };
            using (SqliteCommand myCommand = new SqliteCommand("SELECT LOGICALNAME, DISPLAYNAME, MEMBERSHIP FROM FIELDINFO WHERE TABLENAME = @t ORDER BY POSITION", aConnection))
            {
                myCommand.Parameters.AddWithValue("@t", aTable);
                using (SqliteDataReader myReader = myCommand.ExecuteReader())
                {
                    while (myReader.Read())
                    {
                        myTable.FieldCollection.Add(new FieldInfo { LogicalName = myReader.GetString(0), DisplayName = myReader.GetString(1), Membership = (MemberOfField)myReader.GetInt32(2) });
                    }
                }
            }
            return myTable;
        }
    }
}

namespace Cobra.Common.UserManagement
{
    public class User
    {
        public string Shortname { get; internal set; }
    }

    public interface IUserManagement
    {
        User CurrentUser { get; }
    }

    // the signed-in user is the system user
    public class UserManager : IUserManagement
    {
        private readonly User myUser = new User { Shortname = Environment.UserName };

        public User CurrentUser { get { return myUser; } }
    }
}

namespace Cobra.Common.GridControls.Interfaces
{
    public interface IGridController
    {
        void ReloadTableDataSources(string aTableName, bool aKeepPosition);
        void ToggleQuery(bool aQueryOnly);
    }
}

namespace Cobra.Common.GridControls
{
    // the host's grids: QueryOnly limits the address grid to the query table; Reloaded tells the
    // host window which table to show again
    public class GridController : IGridController
    {
        public bool QueryOnly { get; private set; }
        public event Action<string> Reloaded;

        public void ReloadTableDataSources(string aTableName, bool aKeepPosition)
        {
            if (Reloaded != null)
            {
                Reloaded(aTableName);
            }
        }

        public void ToggleQuery(bool aQueryOnly)
        {
            QueryOnly = aQueryOnly;
            ReloadTableDataSources(TableInfo.Addresses.LogicalName, true);
        }
    }
}
