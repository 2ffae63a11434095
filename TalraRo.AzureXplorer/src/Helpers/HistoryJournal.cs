/*
 * Keeps a back/forward history of tree nodes as two stacks whose last element is the nearest
 * entry, plus the current node. Navigate pushes the current node and clears the forward stack.
 * Back and Forward move nodes between the stacks through Go. Validate drops nodes detached from
 * their tree, and each change raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Helpers
{
	internal class HistoryJournal
	{
		#region Constants

		private const int MaxDepth = 100;

		private const int MaxShow = 10;

		#endregion

		#region Methods

		public event EventHandler Changed;

		private void OnChanged()
		{
			EventHandler changed = this.Changed;
			if (changed != null)
			{
				changed(this, EventArgs.Empty);
			}
		}

		public bool CanBack
		{
			get
			{
				return this.BackNodes.Count > 0;
			}
		}

		public bool CanForward
		{
			get
			{
				return this.ForwardNodes.Count > 0;
			}
		}

		public void Navigate(TreeNode node)
		{
			if (this.CurrentNode != node)
			{
				if (this.CurrentNode != null)
				{
					this.BackNodes.Add(this.CurrentNode);
					// Back history is capped at MaxDepth by dropping the oldest entry.
					if (this.BackNodes.Count > HistoryJournal.MaxDepth)
					{
						this.BackNodes.RemoveAt(0);
					}
				}
				this.CurrentNode = node;
				this.ForwardNodes.Clear();
				this.OnChanged();
			}
		}

		private TreeNode Go(int length, bool back)
		{
			if ((back && !this.CanBack) || (!back && !this.CanForward))
			{
				throw new InvalidOperationException();
			}

			TreeNode node;
			List<TreeNode> fromNodes = back ? this.BackNodes : this.ForwardNodes;
			List<TreeNode> toNodes = back ? this.ForwardNodes : this.BackNodes;

			// nodes are equal to at least 1

			int insertAt = toNodes.Count;
			// Moves length-1 nodes across and keeps one as the target. Back(3) with back [A,B,C,D]
			// and current E moves D, then C, lands on B and inserts E at the old forward count.
			// That gives forward [E,D,C], so Forward returns C, then D, then E.
			while ((--length > 0) && (fromNodes.Count > 1))
			{
				node = fromNodes[fromNodes.Count - 1];
				fromNodes.RemoveAt(fromNodes.Count - 1);
				toNodes.Add(node);
			}

			node = fromNodes[fromNodes.Count - 1];
			fromNodes.RemoveAt(fromNodes.Count - 1);

			if (this.CurrentNode != null)
			{
				toNodes.Insert(insertAt, this.CurrentNode);
				this.CurrentNode = node;
			}

			this.OnChanged();
			return node;
		}

		public TreeNode Back(int length)
		{
			return this.Go(length, true);
		}

		public TreeNode Forward(int length)
		{
			return this.Go(length, false);
		}

		public void Validate()
		{
			bool changed = false;
			// Walks downward so RemoveAt never shifts entries not yet checked.
			for (int i = this.BackNodes.Count - 1; i >= 0; i--)
			{
				if (this.BackNodes[i].TreeView == null)
				{
					// no longer part of a tree
					this.BackNodes.RemoveAt(i);
					changed = true;
				}
			}
			for (int i = this.ForwardNodes.Count - 1; i >= 0; i--)
			{
				if (this.ForwardNodes[i].TreeView == null)
				{
					this.ForwardNodes.RemoveAt(i);
					changed = true;
				}
			}
			if (changed)
			{
				this.OnChanged();
			}
		}

		#endregion

		#region Fields

		private List<TreeNode> BackNodes = new List<TreeNode>();

		private List<TreeNode> ForwardNodes = new List<TreeNode>();

		TreeNode CurrentNode = null;

		#endregion
	}
}
