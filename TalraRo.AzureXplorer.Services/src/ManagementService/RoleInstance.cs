/*
 * Describes one role instance by name, role, status, operating system and size. The constructor
 * requires a non-empty name, which then cannot change from outside the class; the other values can
 * be set only inside this assembly.
 */
namespace TalraRo.AzureXplorer.Services.ManagementService {
    using System;
    using System.Reflection;

    using Common;

    [Serializable, Obfuscation(Feature = "properties renaming")]
    public class RoleInstance {
        #region --Properties--

        public string RoleName { get; internal set; }

        public string Name { get; private set; }

        public RoleInstanceStatus Status { get; internal set; }

        public string OperatingSystem { get; internal set; }

        public string Size { get; internal set; }

        #endregion

        public RoleInstance(string name) {
            if (String.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
        }
    }
}
