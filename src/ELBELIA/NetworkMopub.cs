/*
 * An ad network that adds nothing beyond what AdNetwork provides.
 */
using UnityEngine;

namespace ELBELIA {
	public class NetworkMopub : AdNetwork {
		public NetworkMopub() : base() {
		}
	}
}
