namespace ELBELIA {
	/// <summary>
	/// One ad type of a network ("image", "corner", "video", "tracking", ...) with its parameters.
	/// </summary>
	public class NetworkParams {
		public string adType;
		public string[] parameters;

		public NetworkParams(string adType, string[] parameters) {
			this.adType = adType;
			this.parameters = parameters;
		}
	}
}
