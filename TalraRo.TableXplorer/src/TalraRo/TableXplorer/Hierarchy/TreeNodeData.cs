/*
 * Abstract payload of a node in the storage hierarchy tree, giving its name, image, children and
 * load state. Subclasses raise RequestRefresh or RequestReset through the protected On methods to
 * ask listeners to redraw or rebuild the node. IsExpanding raises RequestRefresh by itself, so
 * DisplayText can pick up the expanding suffix.
 */
using System;
using System.Collections.Generic;
using TalraRo.TableXplorer.Properties;

namespace TalraRo.TableXplorer.Hierarchy
{
    internal abstract class TreeNodeData
    {
        private EventHandler m_requestRefresh;
        private EventHandler m_requestReset;
        private bool m_isExpanding;

        public abstract string Name { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNodeData"/> class.
        /// </summary>
        public TreeNodeData()
        {
            // -1 marks that no image index has been assigned, the same value
            // ImageManager.IndexOfKey returns for an unknown key.
            ImageIndex = -1;
        }

        protected void OnRequestRefresh(EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot lead to a null invocation.
            var eh = m_requestRefresh;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected void OnRequestReset(EventArgs e)
        {
            var eh = m_requestReset;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        public event EventHandler RequestRefresh {
            add { m_requestRefresh += value; }
            remove { m_requestRefresh -= value; }
        }

        public event EventHandler RequestReset
        {
            add { m_requestReset += value; }
            remove { m_requestReset -= value; }
        }

        /// <summary>
        /// By default a node has no children. Overrides supply them, using the state the caller
        /// passes.
        /// </summary>
        protected internal virtual IEnumerable<TreeNodeData> EnumerateChildren(object state)
        {
            yield break;
        }

        public virtual bool HasChildren
        {
            get { return false; }
        }

        public bool IsLoaded { get; set; }
        
        public bool IsExpanding
        {
            get
            {
                return m_isExpanding;
            }
            set
            {
                // Only a real change raises RequestRefresh, so setting the same value twice asks
                // for one redraw, not two.
                if (m_isExpanding != value)
                {
                    m_isExpanding = value;
                    OnRequestRefresh(EventArgs.Empty);
                }
            }
        }

        public virtual int ImageIndex { get; internal set; }

        public virtual string ImageKey { get; internal set; }

        public string DisplayText
        {
            get
            {
                if (!IsExpanding)
                {
                    return Name;
                }
                return Name + " " + Resources.Expanding;
            }
        }
    }
}
