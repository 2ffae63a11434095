/*
 * Wraps one S3 permission as a selectable entry for an ACL list, giving it a localized description
 * and raising both SelectedChanged and PropertyChanged when IsSelected changes. Equality and hash
 * code depend on the permission alone, so two entries for the same permission compare equal
 * whatever their selection state.
 */
using System;
using System.ComponentModel;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class S3AclItem : IEquatable<S3AclItem>, INotifyPropertyChanged
    {
        public S3AclItem(S3Permission permission)
        {
            Permission = permission;
        }

        public S3Permission Permission { get; private set; }

        private bool m_isSelected;
        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                // Events fire only on an actual change, SelectedChanged before PropertyChanged, so
                // setting the same value a second time notifies no one.
                if (m_isSelected != value)
                {
                    m_isSelected = value;
                    OnSelectedChanged(EventArgs.Empty);
                    OnPropertyChanged(new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }

        public event EventHandler SelectedChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null) propertyChanged(this, e);
        }

        protected void OnSelectedChanged(EventArgs e)
        {
            var selectedChanged = SelectedChanged;
            if (selectedChanged != null) selectedChanged(this, e);
        }

        public string Description
        {
            get
            {
                switch (Permission)
                {
                    case S3Permission.FullControl:
                        return Resources.FullControl;
                    case S3Permission.Read:
                        return Resources.Read;
                    case S3Permission.ReadACP:
                        return Resources.ReadACP;
                    case S3Permission.Write:
                        return Resources.Write;
                    case S3Permission.WriteACP:
                        return Resources.WriteACP;
                    default:
                        // A permission value without a case here gets an empty description.
                        return string.Empty;
                }
            }
        }

        #region Comparison
        public override int GetHashCode()
        {
            return Permission.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is S3AclItem)
            {
                return Equals((S3AclItem)obj);
            }
            // For an argument that is not an S3AclItem, including null, this falls back to
            // Object.Equals reference comparison, which is false because the argument cannot be
            // this instance.
            return base.Equals(obj);
        }

        public bool Equals(S3AclItem other)
        {
            return Permission == other.Permission;
        }

        #endregion
    }
}
