using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;

namespace TalraRo.TableXplorer.UI
{
    /// <summary>
    /// The account tree: a tree list that focuses the node under a right click and opens its
    /// PopupMenu there.
    /// </summary>
    internal class ExtendedTreeList : TreeList
    {
        public PopupMenu PopupMenu { get; set; }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            var hitInfo = CalcHitInfo(e.Location);
            if (hitInfo.Node != null)
            {
                FocusedNode = hitInfo.Node;
            }
            if (PopupMenu != null && FocusedNode != null)
            {
                PopupMenu.ShowPopup(PointToScreen(e.Location));
            }
        }
    }
}
