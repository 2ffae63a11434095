/*
 * Defines small capability contracts for tree hierarchy items: create, signatures, refresh,
 * delete, properties and manage. Most of them take an untyped state object. HierarchyManager
 * itself only supplies the image source to HierarchyManagerBase.
 */
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Infrastructure;

namespace TalraRo.TableXplorer.Hierarchy
{
    interface ICreate
    {
        void Create(object state);
    }

    interface IAccessSignatures
    {
        bool SupportsSignatures(object state);
        void Signatures(object state);
    }

    interface IRefresh
    {
        bool CanRefresh(object state);
    }

    interface IDelete
    {
        void Delete(object state);
    }

    interface IProperties
    {
        bool CanShowProperties();
        void ShowProperties();
    }

    interface IManage
    {
        /// <summary>
        /// topRows is nullable, so a call can leave the row count unset.
        /// </summary>
        void Manage(int? topRows, object state);
    }

    /// <summary>
    /// The hierarchy managers' base over HierarchyManagerBase: their images come from the shared
    /// ImageManager.
    /// </summary>
    internal abstract class HierarchyManager : HierarchyManagerBase
    {
        public override ImageManager ImageManager
        {
            // The ImageManager is resolved from the container on every read and is not stored in a
            // field.
            get { return IoC.Resolve<ImageManager>(); }
        }
    }
}
