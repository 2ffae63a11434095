/*
 * Connects the ribbon to the command objects. Initialize must run first, because it stores the
 * ribbon and then builds the control-to-command map by reflection. After that, selection, focus
 * and loading events from the list and hierarchy managers trigger UpdateUI. UpdateUI walks the map
 * on a worker thread and posts each control's enabled and checked state back to the calling
 * context. Clicks come back through RibbonButton_ExecuteEvent. The hierarchy selection topic
 * switches the ribbon mode to match the selected account type. Ribbon layout settings are saved to
 * and loaded from a file under the user's application-data folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Appccelerate.EventBroker;
using Appccelerate.EventBroker.Handlers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Events;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using RibbonLib;
using RibbonLib.Controls;
using RibbonLib.Controls.Events;
using RibbonLib.Controls.Properties;
using IEventBroker = TalraRo.CloudXplorer.Common.Events.IEventBroker;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    [Export]
    internal class RibbonManager
    {
        /// <summary>
        /// The path is relative and is combined with the roaming application-data folder.
        /// </summary>
        private const string PersistSettingsFileName = @"TalraRo Software\CloudXplorer\ribbon.xml";

        public RibbonLib.Ribbon Ribbon { get; private set; }
        /// <summary>
        /// Maps each ribbon control to the command that owns it. This is filled once in
        /// RegisterCommands.
        /// </summary>
        public Dictionary<BaseRibbonControl, RibbonCommand> Commands { get; private set; }

        public void Initialize(RibbonLib.Ribbon ribbon)
        {
            if (ribbon == null)
            {
                throw new ArgumentNullException("ribbon");
            }

            // The ribbon must be stored before RegisterCommands, because each command's Initialize
            // builds its control on it.
            this.Ribbon = ribbon;

            this.Commands = new Dictionary<BaseRibbonControl, RibbonCommand>();
            this.RegisterCommands();

            // UI events are hooked only when at least one command exists. Broker registration
            // below still happens in every case.
            if (this.Commands.Count > 0)
            {
                IoC.Resolve<ListManager>().SelectedItemsChanged += this.OnEvent;
                IoC.Resolve<ListManager>().ListView.GotFocus += OnEvent;
                IoC.Resolve<ListManager>().ListView.LostFocus += OnEvent;
                IoC.Resolve<ListManager>().IsLoadingChanged += OnEvent;
                IoC.Resolve<HierarchyManager>().SelectedItemChanged += OnEvent;
                IoC.Resolve<HierarchyManager>().TreeView.GotFocus += OnEvent;
                IoC.Resolve<HierarchyManager>().TreeView.LostFocus += OnEvent;
            }

            // Registration activates the EventSubscription method, so mode changes track the
            // hierarchy selection.
            IoC.Resolve<IEventBroker>().Register(this);
        }

        [EventSubscription("topic://HierarchyManager.SelectedItemChanged", typeof(OnPublisher))]
        public void HierarchySelectedItemChanged(object sender, EventArgs e)
        {
            var item = IoC.Resolve<HierarchyManager>().SelectedItem;
            // With no selection, the mode falls back to the default case of SetMode, which is 0.
            this.SetMode((item != null) ? item.StorageAccount.Type : StorageAccountType.Unknown);
        }

        private void OnEvent(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        public void LoadSettings()
        {
            try
            {
                // Any failure, including a missing file on first run, is caught and logged.
                using (var stream = new FileStream(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistSettingsFileName), FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
                {
                    this.Ribbon.LoadSettingsFromStream(stream);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        public void SaveSettings()
        {
            try
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistSettingsFileName);
                // FileStream with FileMode.Create does not create folders, so the directory is
                // created first. FileMode.Create then truncates any existing file.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete))
                {
                    this.Ribbon.SaveSettingsToStream(stream);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// Maps the account type to the single mode value handed to the ribbon. Types that are not
        /// listed, including Unknown, get 0.
        /// </summary>
        public void SetMode(StorageAccountType type)
        {
            byte mode;
            switch (type)
            {
                case StorageAccountType.AzureBlobs:
                case StorageAccountType.AzureDevStorage:
                    mode = 1;
                    break;

                case StorageAccountType.AzureFiles:
                    mode = 2;
                    break;

                case StorageAccountType.AmazonS3:
                case StorageAccountType.BackBlaze:
                case StorageAccountType.GoogleStorage:
                    mode = 3;
                    break;

                case StorageAccountType.AzureDataLake:
                case StorageAccountType.CloudDrive:
                case StorageAccountType.GoogleDrive:
                case StorageAccountType.OneDrive:
                case StorageAccountType.Favorites:
                    mode = 4;
                    break;

                default:
                    mode = 0;
                    break;
            }

            this.Ribbon.SetModes(new[] { mode });
        }

        /// <summary>
        /// With no arguments every command is refreshed; otherwise only commands whose Kind is
        /// listed. For example, UpdateUI(RibbonCommandKind.cmdButtonRefresh) touches only that
        /// button.
        /// </summary>
        public void UpdateUI(params RibbonCommandKind[] buttonKinds)
        {
            // The caller's context is captured here, because the Task.Run body runs on a pool
            // thread and must post control updates back to it.
            var context = SynchronizationContext.Current;

            if (!this.Ribbon.IsDisposed)
            {
                // The Commands dictionary is only enumerated on the worker. CanExecute and
                // IsChecked run inside each posted callback, on the captured context.
                Task.Run(() =>
                {
                    foreach (var item in Commands.OrderBy(x => x.Value.Priority))
                    {
                        if ((buttonKinds == null) || (buttonKinds.Length == 0) || buttonKinds.Contains(item.Value.Kind))
                        {
                            context.Post(x =>
                            {
                                var control = ((KeyValuePair<BaseRibbonControl, RibbonCommand>)x).Key;
                                var command = ((KeyValuePair<BaseRibbonControl, RibbonCommand>)x).Value;

                                // Checked again because the ribbon may be disposed between posting
                                // and running.
                                if (!this.Ribbon.IsDisposed)
                                {
                                    if (control is IEnabledPropertiesProvider)
                                    {
                                        ((IEnabledPropertiesProvider)control).Enabled = command.CanExecute();
                                    }

                                    if (control is IBooleanValuePropertyProvider)
                                    {
                                        ((IBooleanValuePropertyProvider)control).BooleanValue = command.IsChecked;
                                    }
                                }
                            }, item);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Every non-abstract RibbonCommand subclass in this assembly is created with its
        /// parameterless constructor. Adding a new command class is enough to register it.
        /// </summary>
        private void RegisterCommands()
        {
            var concreteCommands = Assembly.GetExecutingAssembly()
                                           .GetTypes()
                                           .Where(x => !x.IsAbstract && x.IsSubclassOf(typeof(RibbonCommand)));
            foreach (var type in concreteCommands)
            {
                var command = (RibbonCommand)Activator.CreateInstance(type);
                var control = command.Initialize(this.Ribbon);

                if (control is IExecuteEventsProvider)
                {
                    ((IExecuteEventsProvider)control).ExecuteEvent += this.RibbonButton_ExecuteEvent;
                }

                // If two commands return the same control instance, the later command replaces the
                // earlier one.
                this.Commands[control] = command;
            }
        }

        /// <summary>
        /// CanExecute is checked again at click time, because the enabled state may be stale.
        /// ExecuteAsync is started without waiting for its task.
        /// </summary>
        private void RibbonButton_ExecuteEvent(object sender, ExecuteEventArgs e)
        {
            if (!this.Ribbon.IsDisposed)
            {
                var button = (BaseRibbonControl)sender;
                RibbonCommand command;
                if (this.Commands.TryGetValue(button, out command))
                {
                    if (command.CanExecute())
                    {
                        command.ExecuteAsync();
                    }
                }
            }
        }
    }
}
