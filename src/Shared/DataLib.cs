using System.Data.Common;
using System.IO;

namespace Bralerio.Shared.DataAccess
{
    /// <summary>
    /// The open database connection the data layer works on.
    /// </summary>
    public class DataLib
    {
        /// <summary>
        /// Creates the library on an open connection.
        /// </summary>
        public DataLib(DbConnection connection)
        {
            Connection = connection;
        }

        /// <summary>
        /// The open connection.
        /// </summary>
        public DbConnection Connection { get; private set; }

        /// <summary>
        /// The bytes of an image file.
        /// </summary>
        public byte[] GetImageFromFile(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }
    }
}
