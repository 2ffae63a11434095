/*
 * Gives each blob service item a read-only address, name, container and parent directory.
 */
namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    public interface IBlobItem
    {
        string Uri
        {
            get;
        }

        string Name
        {
            get;
        }
        
        Container Container
        {
            get;
        }

        BlobDirectory Parent
        {
            get;
        }

        /// <summary>
        /// Tag is the only writable member, and the interface gives its value no meaning.
        /// </summary>
        object Tag
        {
            get;
            set;
        }
    }
}
