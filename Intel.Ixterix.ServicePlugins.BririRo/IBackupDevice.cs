namespace Intel.Ixterix.ServicePlugins.BririRo {
	/// <summary>
	/// Interface to define the common aspects of a backup device
	/// </summary>
	public interface IBackupDevice {
		/// <summary>
		/// Gets the id of the device.
		/// </summary>
		/// <value>The id.</value>
		string Id { get; }
	}
}
