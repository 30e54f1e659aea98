/*
 * Loads the embedded asset bundle into the shared static field only if it isn't already loaded. It
 * then reads the embedded sound bank into a byte array and adds it to R2API's SoundAPI bank list.
 */
using BepInEx.Configuration;
using R2API;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Broly {
    internal class Assets {

		public static AssetBundle MainAssetBundle;

		public static void PopulateAssets() {
			if (MainAssetBundle == null) {
				using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Broly.brolyassets")) {
					MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
				}
			}

			// Unlike the bundle, the sound bank is read and added again on every call.
			using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Broly.Broly.bnk")) {
				byte[] array = new byte[manifestResourceStream.Length];
				manifestResourceStream.Read(array, 0, array.Length);
				SoundAPI.SoundBanks.Add(array);
			}
		}
	}
}
