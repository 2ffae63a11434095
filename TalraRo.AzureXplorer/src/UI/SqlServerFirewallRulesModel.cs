/*
 * Holds a SQL Azure server's firewall rules for a bound list and records which rules were added,
 * deleted or updated since loading, so the changes can be applied later. SetRules loads rules
 * without tracking them; AddRule, DeleteRule and UpdateRule edit the bound list and the change
 * lists together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
	internal class SqlServerFirewallRulesModel
	{
		public SqlServerFirewallRulesModel(SqlAzureServer server)
		{
			this.Server = server;

			this.FirewallRules = new BindingList<SqlAzureFirewallRule>();
		}

		public SqlAzureServer Server { get; private set; }

		public BindingList<SqlAzureFirewallRule> FirewallRules { get; private set; }

		/// <summary>
		/// The three change lists stay null until first used, so readers must allow for null.
		/// </summary>
		public List<SqlAzureFirewallRule> AddedRules { get; private set; }

		public List<SqlAzureFirewallRule> DeletedRules { get; private set; }

		public List<SqlAzureFirewallRule> UpdatedRules { get; private set; }

		public void SetRules(IEnumerable<SqlAzureFirewallRule> rules)
		{
			// List-change events are off during the bulk load and one reset follows, even if
			// enumeration throws.
			this.FirewallRules.RaiseListChangedEvents = false;
			try
			{
				foreach (SqlAzureFirewallRule rule in rules)
				{
					this.FirewallRules.Add(rule);
				}
		    }
			finally
			{
                this.FirewallRules.RaiseListChangedEvents = true;
                this.FirewallRules.ResetBindings();
            }
		}

		public void AddRule(SqlAzureFirewallRule rule)
		{
			this.FirewallRules.Add(rule);

			if (this.AddedRules == null)
			{
				this.AddedRules = new List<SqlAzureFirewallRule>();
			}
			this.AddedRules.Add(rule);
		}

		/// <summary>
		/// A rule still in AddedRules is just forgotten; any other rule moves to DeletedRules and
		/// leaves UpdatedRules.
		/// </summary>
		public void DeleteRule(int index)
		{
			var rule = this.FirewallRules[index];
			this.FirewallRules.RemoveAt(index);

			// an unsaved rule only needs to leave the added list
			if (this.AddedRules != null && this.AddedRules.Remove(rule))
			{
				return;
			}

			if (this.DeletedRules == null)
			{
				this.DeletedRules = new List<SqlAzureFirewallRule>();
			}
			this.DeletedRules.Add(rule);

			// no longer part of updated
			if (this.UpdatedRules != null)
			{
				this.UpdatedRules.Remove(rule);
			}

			// no longer part of added
			if (this.AddedRules != null)
			{
				this.AddedRules.Remove(rule);
			}
		}

		public void UpdateRule(SqlAzureFirewallRule rule)
		{
			// notify bindings
			int index = this.FirewallRules.IndexOf(rule);
			if (index >= 0)
			{
				this.FirewallRules.ResetItem(index);
			}

			// already there
			if (this.AddedRules != null)
			{
				if (this.AddedRules.Contains(rule))
				{
					return;
				}
			}

			if (this.UpdatedRules == null)
			{
				this.UpdatedRules = new List<SqlAzureFirewallRule>();
			}
			if (!this.UpdatedRules.Contains(rule))
			{
				this.UpdatedRules.Add(rule);
			}
		}
	}
}
