/*
 * Reads and writes the firewall rules of one SQL Azure server on BackgroundWorker threads, then
 * reports the outcome through a callback that takes the exception, or null. LoadFirewallRules
 * replaces the model's rules with the server's list. UpdateFirewallRules replays the model's
 * pending changes in a fixed order: deletions, then updates, then additions. Each entry leaves its
 * pending list only after its server call returns. When a call throws, the pass stops and the
 * failing entry and all unvisited ones stay pending. The exception then goes to the callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Controller for managing Windows Azure SQL Server firewall rules.
    /// </summary>
    internal class SqlServerFirewallRulesController
    {
        /// <summary>
        /// Model of the controller.
        /// </summary>
        public SqlServerFirewallRulesModel Model { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerFirewallRulesController"/> class.
        /// </summary>
        /// <param name="server">SQL Azure server.</param>
        public SqlServerFirewallRulesController(SqlAzureServer server)
        {
            this.Model = new SqlServerFirewallRulesModel(server);
        }

        /// <summary>
        /// Loads the firewall rules.
        /// </summary>
        /// <param name="callback">Action called when the operation is completed.</param>
        public void LoadFirewallRules(Action<Exception> callback)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                // Runs on a worker thread. Anything thrown here arrives as e.Error in the
                // completion handler.
                e.Result = this.Model.Server.ListFirewallRules();
            };
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                // Error is tested first because reading Result on a failed run throws. A null
                // result leaves the model's rules as they were.
                if ((e.Error == null) && (e.Result != null))
                {
                    this.Model.SetRules((IEnumerable<SqlAzureFirewallRule>)e.Result);
                }

                // Call back on UI thread.
                callback(e.Error);
            };
            // The completion handler runs on the thread that called this, if that thread has a
            // synchronization context.
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Updates the firewall rules.
        /// </summary>
        /// <param name="callback">Action called when the operation is completed.</param>
        public void UpdateFirewallRules(Action<Exception> callback)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                SqlAzureServer server = this.Model.Server;

                SqlAzureFirewallRule rule;

                // Remove deleted rules.
                var deletedRules = this.Model.DeletedRules;
                if (deletedRules != null)
                {
                    // Walking backwards lets RemoveAt(i) drop the visited entry without shifting
                    // entries not yet visited. With three entries, i runs 2, 1, 0.
                    for (int i = deletedRules.Count - 1; i >= 0; i--)
                    {
                        rule = deletedRules[i];
                        server.DeleteFirewallRule(rule.Name);
                        deletedRules.RemoveAt(i);
                    }
                }

                // Update updated rules.
                var updatedRules = this.Model.UpdatedRules;
                if (updatedRules != null)
                {
                    for (int i = updatedRules.Count - 1; i >= 0; i--)
                    {
                        rule = updatedRules[i];

                        try
                        {
                            // An update is a delete followed by a recreate. A failed delete is
                            // ignored so the recreate still runs, for instance when the rule is
                            // not on the server.
                            server.DeleteFirewallRule(rule.Name);
                        }
                        catch (Exception)
                        {
                        }

                        // Auto-detect rules are created from the name alone. Other rules pass
                        // their explicit start and end addresses.
                        if (rule.AutoDetect)
                        {
                            server.CreateFirewallRuleAutoDetect(rule.Name);
                        }
                        else
                        {
                            server.CreateFirewallRule(rule.Name, rule.StartIpAddress, rule.EndIpAddress);
                        }

                        // Removal comes after both server calls, so a failed create keeps the rule
                        // pending.
                        updatedRules.RemoveAt(i);
                    }
                }

                // Add new rules.
                var addedRules = this.Model.AddedRules;
                if (addedRules != null)
                {
                    for (int i = addedRules.Count - 1; i >= 0; i--)
                    {
                        rule = addedRules[i];
                        if (rule.AutoDetect)
                        {
                            server.CreateFirewallRuleAutoDetect(rule.Name);
                        }
                        else
                        {
                            server.CreateFirewallRule(rule.Name, rule.StartIpAddress, rule.EndIpAddress);
                        }
                        addedRules.RemoveAt(i);
                    }
                }
            };
            // No result is read here. The callback gets only the error, or null when every pending
            // list was emptied.
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                // Call back on UI thread.
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }
    }
}
