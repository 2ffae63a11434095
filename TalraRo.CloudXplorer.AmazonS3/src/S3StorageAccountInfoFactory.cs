/*
 * Builds Amazon S3 account info for MEF importers, either from an account name, key and HTTPS flag
 * or from a stored XML element.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Storage;
using System.Xml.Linq;

namespace TalraRo.CloudXplorer.AmazonS3 {
    /// <summary>
    /// The AccountType metadata sets this export apart from other IStorageAccountInfoFactory
    /// exports.
    /// </summary>
    [Export(typeof(IStorageAccountInfoFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AmazonS3)]
    public class S3StorageAccountInfoFactory : IStorageAccountInfoFactory {
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri) {
            return null;
        }

        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps) {
            return new S3StorageAccountInfo(accountName, accountKey) {
                UseHttps = useHttps
            };
        }

        /// <summary>
        /// Reading the element, and acting on the decrypt and userScope flags, is left to
        /// S3StorageAccountInfo.Load.
        /// </summary>
        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope) {
            return S3StorageAccountInfo.Load(element, decrypt, userScope);
        }
    }
}
