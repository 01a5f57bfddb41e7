namespace Intel.Ixterix.ConfigurationProviders
{
    using System;
    using System.IO;
    using System.IO.IsolatedStorage;

    /// <summary>
    /// Implements a default configuration store as a file in isolated storage
    /// </summary>
    public class IsolatedStorageProvider : LocalStorageProvider
    {
        /// <summary>
        /// Stores a reference to the backing isolated storage
        /// </summary>
        private IsolatedStorageFile storage;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsolatedStorageProvider"/> class.
        /// </summary>
        /// <param name="storage">Indicates the isolated storage used to store the configuration</param>
        /// <param name="fileName">Indicates the filename (relative to the isolated storage root) to use for storing the configuration</param>
        public IsolatedStorageProvider(IsolatedStorageFile storage, string fileName) : this(null, storage, fileName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsolatedStorageProvider"/> class.
        /// </summary>
        /// <param name="parentProvider">Indicates the parent (this) provider</param>
        /// <param name="storage">Indicates the isolated storage used to store the configuration</param>
        /// <param name="fileName">Indicates the filename (relative to the isolated storage root) to use for storing the configuration</param>
        public IsolatedStorageProvider(ConfigurationProvider parentProvider, IsolatedStorageFile storage, string fileName)
            : base(parentProvider, fileName)
        {
            // The store is used for every stream this provider opens. It is not disposed here, so
            // its lifetime stays with whoever passed it in. The two-argument constructor passes a
            // null parent provider.
            this.storage = storage;
        }

        /// <summary>
        /// Loads the file stream backing a given file type
        /// </summary>
        /// <param name="openMode">Indicates the mode in which to open the file</param>
        /// <param name="readWriteAccess">Indicates the permissions to request when opening the file type</param>
        /// <returns>An opened FileStream instance corresponding to the file specified</returns>
        protected override FileStream LoadFileStream(FileMode openMode, FileAccess readWriteAccess)
        {
            // Ensure the directory exists, if not create it
            var directory = Path.GetDirectoryName(this.FileName);
            // A file name with no directory part yields an empty directory and skips creation.
            if (!String.IsNullOrEmpty(directory) && !this.storage.DirectoryExists(directory))
            {
                // The directory is made inside the isolated store; CreateDirectory creates every
                // missing level of the path.
                this.storage.CreateDirectory(directory);
            }

            // Return the stream requested
            return new IsolatedStorageFileStream(this.FileName, openMode, readWriteAccess, this.storage);
        }
    }
}
