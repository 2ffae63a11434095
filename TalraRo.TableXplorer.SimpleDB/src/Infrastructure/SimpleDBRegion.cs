/*
 * Describes the SimpleDB regions the app can connect to, each with a display name, an alias and a
 * service endpoint, and resolves a stored alias back to one of them. The fixed set is built once
 * in the static constructor as a read-only list, and USStandard is the fallback. Instances
 * serialize their three strings by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    [Serializable]
    class SimpleDBRegion : ISerializable
    {
        public static readonly SimpleDBRegion EU;
        public static readonly SimpleDBRegion USStandard;
        public static readonly IList<SimpleDBRegion> AllRegions;

        static SimpleDBRegion() {
            EU = new SimpleDBRegion("EU West (Ireland)", "eu-west-1", "sdb.eu-west-1.amazonaws.com");
            USStandard = new SimpleDBRegion("US East (Virginia)", "", "sdb.amazonaws.com");
            AllRegions = new List<SimpleDBRegion>() {
                USStandard,
                new SimpleDBRegion("US West (Oregon)", "us-west-2", "sdb.us-west-2.amazonaws.com"),
                new SimpleDBRegion("US West (N. California)", "us-west-1", "sdb.us-west-1.amazonaws.com"),
                EU,
                new SimpleDBRegion("Asia Pacific (Singapore)", "ap-southeast-1", "sdb.ap-southeast-1.amazonaws.com"),
                new SimpleDBRegion("Asia Pacific (Tokyo)", "ap-northeast-1", "sdb.ap-northeast-1.amazonaws.com"),
                new SimpleDBRegion("Asia Pacific (Sydney)", "ap-southeast-2", "sdb.ap-southeast-2.amazonaws.com"),
                new SimpleDBRegion("South America (Sao Paulo)", "sa-east-1", "sdb.sa-east-1.amazonaws.com"),
            }.AsReadOnly();
        }

        public string Alias { get; private set; }
        public string Name { get; private set; }
        public string Endpoint { get; private set; }

        /// <summary>
        /// Only the name is checked; the alias and endpoint may be null or empty.
        /// </summary>
        public SimpleDBRegion(string name, string alias, string endpoint) {
            if (String.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            Name = name;
            Alias = alias;
            Endpoint = endpoint;
        }

        /// <summary>
        /// Matching ignores case, so "EU-WEST-1" returns EU; a null, empty or unknown alias returns
        /// USStandard rather than failing.
        /// </summary>
        public static SimpleDBRegion Parse(string alias) {
            SimpleDBRegion result;
            if (!String.IsNullOrEmpty(alias) &&
                (result = AllRegions.FirstOrDefault(x => String.Equals(x.Alias, alias, StringComparison.OrdinalIgnoreCase))) != null) {
                return result;
            }
            return USStandard;
        }

        /// <summary>
        /// Rebuilds a region from the saved strings as a new object, so a deserialized region is
        /// not the same reference as the static instance with that alias.
        /// </summary>
        protected SimpleDBRegion(SerializationInfo info, StreamingContext context) {
            Name = info.GetString("Name");
            Alias = info.GetString("Alias");
            Endpoint = info.GetString("Endpoint");
        }

        /// <summary>
        /// Returns the display name, not the alias.
        /// </summary>
        public override string ToString() {
            return Name;
        }

        #region implements ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("Name", Name);
            info.AddValue("Alias", Alias);
            info.AddValue("Endpoint", Endpoint);
        }

        #endregion
    }
}
