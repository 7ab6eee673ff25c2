namespace Lanroto
{
	/// <summary>
	/// A snapshot of an update, handed to the updater's events: the file being fetched and how far
	/// the whole update has come.
	/// </summary>
	public class UpdateInfo
	{
		public string updatingName { get; private set; }
		public uint fileSizeDownloaded { get; private set; }
		public uint fileSize { get; private set; }
		public uint totalSizeUpdated { get; private set; }
		public uint totalSize { get; private set; }
		public int updatedFiles { get; private set; }
		public int totalFiles { get; private set; }

		/// <summary>
		/// The number of bundles in this update.
		/// </summary>
		public int numBundle
		{
			get { return totalFiles; }
		}

		public UpdateInfo(string updatingName, uint fileSizeDownloaded, uint fileSize, uint totalSizeUpdated, uint totalSize, int updatedFiles, int totalFiles)
		{
			this.updatingName = updatingName;
			this.fileSizeDownloaded = fileSizeDownloaded;
			this.fileSize = fileSize;
			this.totalSizeUpdated = totalSizeUpdated;
			this.totalSize = totalSize;
			this.updatedFiles = updatedFiles;
			this.totalFiles = totalFiles;
		}
	}
}
