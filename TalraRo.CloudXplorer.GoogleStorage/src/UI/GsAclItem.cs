/*
 * Wraps one GsPermission as a selectable list entry. Setting IsSelected to a new value raises
 * SelectedChanged and then PropertyChanged for "IsSelected"; assigning the value it already has
 * raises nothing. Description maps the permission to a localized label. Equality and hashing both
 * use only the permission, so two entries for the same permission match each other in collections
 * and lookups.
 */
using System;
using System.ComponentModel;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    internal class GsAclItem : IEquatable<GsAclItem>, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsSelected, written only through the setter so the two change events
        /// stay in step with it.
        /// </summary>
        private bool m_isSelected;

        public GsAclItem(GsPermission permission)
        {
            Permission = permission;
        }

        public GsPermission Permission { get; private set; }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (m_isSelected != value)
                {
                    m_isSelected = value;
                    OnSelectedChanged(EventArgs.Empty);
                    OnPropertyChanged(new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }

        public event EventHandler SelectedChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null) propertyChanged(this, e);
        }

        protected void OnSelectedChanged(EventArgs e)
        {
            EventHandler selectedChanged = SelectedChanged;
            if (selectedChanged != null) selectedChanged(this, e);
        }
        
        public string Description
        {
            get
            {
                // Permissions other than the three listed fall through to an empty string rather
                // than throwing.
                switch (Permission)
                {
                    case GsPermission.FullControl:
                        return Resources.FullControl;

                    case GsPermission.Read:
                        return Resources.Read;

                    case GsPermission.Write:
                        return Resources.Write;
                }

                return string.Empty;
            }
        }


        public override int GetHashCode()
        {
            return Permission.GetHashCode();
        }

        /// <summary>
        /// Arguments that are not GsAclItem fall back to the base class, which compares references.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is GsAclItem ? Equals((GsAclItem)obj) : base.Equals(obj);
        }

        public bool Equals(GsAclItem other)
        {
            return this.Permission == other.Permission;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
