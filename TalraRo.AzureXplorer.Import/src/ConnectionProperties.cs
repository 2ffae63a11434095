/*
 * Holds the server, database and credentials for a SQL connection and turns them into a connection
 * string and a short display name. Each setter raises PropertyChanged only when the value really
 * changes, so a bound view stays in step without extra refreshes. ToString picks SQL login when a
 * user name is set and Windows integrated security otherwise, and an empty server falls back to
 * "." in both the connection string and FullyQualifiedString. Clone gives an independent copy of
 * the four values.
 */
using System;
using System.ComponentModel;

namespace TalraRo.AzureXplorer.Import
{
    [Serializable]
    internal class ConnectionProperties : ICloneable, INotifyPropertyChanged
    {
        private string _UserName;
        private string _Password;
        private string _ServerName;
        private string _DatabaseName;

        #region Properties ////////////////////////////////////////////////////

        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                // Strings compare by value here, so setting the same text again raises no
                // PropertyChanged event.
                if (_UserName != value)
                {
                    _UserName = value;
                    NotifyPropertyChanged("UserName");
                }
            }
        }

        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                if (_Password != value)
                {
                    _Password = value;
                    NotifyPropertyChanged("Password");
                }
            }
        }

        public string ServerName
        {
            get
            {
                return _ServerName;
            }
            set
            {
                if (_ServerName != value)
                {
                    _ServerName = value;
                    NotifyPropertyChanged("ServerName");
                }
            }
        }

        public string DatabaseName
        {
            get
            {
                return _DatabaseName;
            }
            set
            {
                if (_DatabaseName != value)
                {
                    _DatabaseName = value;
                    NotifyPropertyChanged("DatabaseName");
                }
            }
        }

        /// <summary>
        /// Gives the server and database joined by a backslash, e.g. server "srv" and database
        /// "Sales" give "srv\Sales"; an empty or null server gives "." alone.
        /// </summary>
        public string FullyQualifiedString
        {
            get
            {
                return !String.IsNullOrEmpty(_ServerName) ?
                            _ServerName + "\\" + _DatabaseName :
                            ".";
            }
        }

        #endregion ////////////////////////////////////////////////////

        /// <summary>
        /// Implements cloning for connection properties
        /// </summary>
        public object Clone()
        {
            // A shallow copy: the four string fields and the PropertyChanged delegate field are
            // copied, so the clone starts with the same subscribers.
            return MemberwiseClone();
        }

        #region Private Members ///////////////////////////////////////////////

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string Quote(string value)
        {
            // Wraps the value in double quotes and doubles any inner quote so it stays one token
            // in the connection string, e.g. ab"c becomes "ab""c"; null stays null.
            return value != null ? "\"" + value.Replace("\"", "\"\"") + "\"" : null;
        }

        public override string ToString()
        {
            // With an empty user name the string uses SSPI and leaves out the password; otherwise
            // both user and password are quoted through Quote.
            return String.Format("Data Source = {0};Initial Catalog = {1};{2};",
                String.IsNullOrEmpty(_ServerName) ? "." : _ServerName,
                _DatabaseName,
                String.IsNullOrEmpty(_UserName) ? "Integrated Security = SSPI" :
                                                  String.Format("User Id = {0}; Password = {1}", Quote(_UserName), Quote(_Password)));
        }

        /// <summary>
        /// The attribute targets the compiler-made delegate field, so handlers are left out when
        /// the object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion ////////////////////////////////////////////////////////////
    }
}
