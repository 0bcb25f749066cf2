/*
 * Stand-in for the DevExpress pieces the plug-in uses: XtraForm and XtraMessageBox (WinForms),
 * CriteriaOperator (filter texts) and the XPO unit of work with its persistent objects, here over
 * the host stand-in's SQLite database (Mono.Data.Sqlite). Only the members the plug-in calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace DevExpress.XtraEditors
{
    // stands in for DevExpress' skinned form: a plain form
    public class XtraForm : Form
    {
    }

    // stands in for DevExpress' message box; AutoAnswer lets a test answer without a person
    public static class XtraMessageBox
    {
        public static DialogResult? AutoAnswer;
        public static string LastText;

        public static DialogResult Show(string aText)
        {
            return Show(aText, "", MessageBoxButtons.OK);
        }

        public static DialogResult Show(string aText, string aCaption, MessageBoxButtons aButtons)
        {
            LastText = aText;
            if (AutoAnswer.HasValue)
            {
                return AutoAnswer.Value;
            }
            return MessageBox.Show(aText, aCaption, aButtons);
        }
    }
}

namespace DevExpress.Data.Filtering
{
    // stands in for a parsed filter: the plug-in's criteria texts are valid SQL conditions
    public class CriteriaOperator
    {
        private readonly string myText;

        private CriteriaOperator(string aText)
        {
            myText = aText;
        }

        public static CriteriaOperator Parse(string aText)
        {
            return String.IsNullOrWhiteSpace(aText) ? null : new CriteriaOperator(aText);
        }

        public override string ToString()
        {
            return myText;
        }
    }
}

namespace DevExpress.Xpo
{
    // names the table a persistent class is stored in
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class PersistentAttribute : Attribute
    {
        public PersistentAttribute(string aTableName)
        {
            TableName = aTableName;
        }

        public string TableName { get; private set; }
    }

    // stands in for XPO's unit of work: changed objects are kept until CommitChanges; a root unit
    // writes them to the database, a nested unit hands them to its parent
    public class UnitOfWork : IDisposable
    {
        private readonly List<PersistentBase> myChanged = new List<PersistentBase>();

        public UnitOfWork(SqliteConnection aConnection)
        {
            Connection = aConnection;
        }

        protected UnitOfWork(UnitOfWork aParent)
        {
            Parent = aParent;
            Connection = aParent.Connection;
        }

        internal SqliteConnection Connection { get; private set; }
        internal UnitOfWork Parent { get; private set; }

        public NestedUnitOfWork BeginNestedUnitOfWork()
        {
            return new NestedUnitOfWork(this);
        }

        public void CommitChanges()
        {
            List<PersistentBase> myObjects = myChanged.ToList();
            myChanged.Clear();
            foreach (PersistentBase myObject in myObjects)
            {
                if (Parent == null)
                {
                    myObject.Write();
                }
                else
                {
                    myObject.Session = Parent;
                    Parent.MarkChanged(myObject);
                }
            }
        }

        public T FindObject<T>(DevExpress.Data.Filtering.CriteriaOperator aCriteria) where T : PersistentBase
        {
            string mySql = "SELECT * FROM [" + PersistentBase.TableOf(typeof(T)) + "]";
            if (!ReferenceEquals(aCriteria, null))
            {
                mySql += " WHERE " + aCriteria;
            }
            return Load<T>(mySql + " ORDER BY ID LIMIT 1", null);
        }

        public T GetObjectByKey<T>(object aKey) where T : PersistentBase
        {
            return Load<T>("SELECT * FROM [" + PersistentBase.TableOf(typeof(T)) + "] WHERE ID = @key", aKey);
        }

        public int ExecuteNonQuery(string aSql)
        {
            using (SqliteCommand myCommand = new SqliteCommand(aSql, Connection))
            {
                return myCommand.ExecuteNonQuery();
            }
        }

        // drops what was not committed
        public void Dispose()
        {
            myChanged.Clear();
        }

        internal void MarkChanged(PersistentBase anObject)
        {
            if (!myChanged.Contains(anObject))
            {
                myChanged.Add(anObject);
            }
        }

        // Save on a root unit writes at once (the host's default unit saves so); a nested unit waits for its commit
        internal void Save(PersistentBase anObject)
        {
            MarkChanged(anObject);
            if (Parent == null)
            {
                myChanged.Remove(anObject);
                anObject.Write();
            }
        }

        private T Load<T>(string aSql, object aKey) where T : PersistentBase
        {
            using (SqliteCommand myCommand = new SqliteCommand(aSql, Connection))
            {
                if (aKey != null)
                {
                    myCommand.Parameters.AddWithValue("@key", aKey);
                }
                using (SqliteDataReader myReader = myCommand.ExecuteReader())
                {
                    if (!myReader.Read())
                    {
                        return null;
                    }
                    T myObject = (T)Activator.CreateInstance(typeof(T), this);
                    for (int i = 0; i < myReader.FieldCount; i++)
                    {
                        myObject.Loaded(myReader.GetName(i), myReader.GetValue(i));
                    }
                    return myObject;
                }
            }
        }
    }

    public class NestedUnitOfWork : UnitOfWork
    {
        internal NestedUnitOfWork(UnitOfWork aParent) : base(aParent)
        {
        }
    }

    // stands in for XPO's persistent object: a row of its class's table, keyed by ID
    public abstract class PersistentBase
    {
        private readonly Dictionary<string, object> myValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> myChangedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        protected PersistentBase(UnitOfWork aSession)
        {
            Session = aSession;
        }

        public UnitOfWork Session { get; internal set; }

        public void SetMemberValue(string aName, object aValue)
        {
            myValues[aName] = aValue;
            myChangedNames.Add(aName);
            Session.MarkChanged(this);
        }

        public T GetMemberValue<T>(string aName)
        {
            object myValue = GetMemberValue(aName);
            return myValue == null ? default(T) : (T)Convert.ChangeType(myValue, typeof(T));
        }

        public void Save()
        {
            Session.Save(this);
        }

        internal object GetMemberValue(string aName)
        {
            object myValue;
            return myValues.TryGetValue(aName, out myValue) && !(myValue is DBNull) ? myValue : null;
        }

        internal static string TableOf(Type aType)
        {
            return ((PersistentAttribute)Attribute.GetCustomAttribute(aType, typeof(PersistentAttribute))).TableName;
        }

        internal void Loaded(string aName, object aValue)
        {
            myValues[aName] = aValue;
        }

        // inserts a new row (and takes its ID) or updates the changed columns of a loaded one
        internal void Write()
        {
            if (myChangedNames.Count == 0)
            {
                return;
            }
            List<string> myNames = myChangedNames.ToList();
            string myTable = "[" + TableOf(GetType()) + "]";
            bool myIsNew = GetMemberValue("ID") == null;
            using (SqliteCommand myCommand = new SqliteCommand(Session.Connection))
            {
                for (int i = 0; i < myNames.Count; i++)
                {
                    myCommand.Parameters.AddWithValue("@p" + i, GetMemberValue(myNames[i]));
                }
                if (myIsNew)
                {
                    myCommand.CommandText = "INSERT INTO " + myTable + " (" + String.Join(", ", myNames.Select(n => "[" + n + "]"))
                        + ") VALUES (" + String.Join(", ", myNames.Select((n, i) => "@p" + i)) + "); SELECT last_insert_rowid();";
                    myValues["ID"] = Convert.ToInt32(myCommand.ExecuteScalar());
                }
                else
                {
                    myCommand.CommandText = "UPDATE " + myTable + " SET " + String.Join(", ", myNames.Select((n, i) => "[" + n + "] = @p" + i))
                        + " WHERE ID = @id";
                    myCommand.Parameters.AddWithValue("@id", GetMemberValue("ID"));
                    myCommand.ExecuteNonQuery();
                }
            }
            myChangedNames.Clear();
        }
    }
}

namespace DevExpress.Xpo.Exceptions
{
    // thrown when a persistent object that was asked for is not in the database
    public class CannotLoadObjectsException : Exception
    {
        public CannotLoadObjectsException(string aMessage) : base(aMessage)
        {
        }
    }
}
