/*
 * Keeps the client's record of downloaded music patches in an encrypted JSON file and compares it
 * with server version data. Awake sets the file paths, so it must run before Init. Init stores the
 * server data, resets the local music folder when the record is old or missing, loads the record
 * and reports whether the server's client version is newer. GetPatchList lists server patches
 * whose bundle version is ahead of the client's, and ApplyUpdate saves the server data as the new
 * client record. A flag file in the install folder holds "0" while a client update is pending; "1"
 * there makes the record take the server's client version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace DALTENIA.Version
{
	/// <summary>
	/// One bundle entry from the version data; a client downloads it when its own bundleVersion for
	/// that slot is lower.
	/// </summary>
	[Serializable]
	public class Patch {
		public string bundleName;
		public ulong size;
		public int bundleVersion;

		public int applyVersion;
		public string[] removeFolders;

		public Patch()
		{
		}

		/// <summary>
		/// Field values are copied, but removeFolders refers to the same array. A null array
		/// becomes empty, so callers can always enumerate it.
		/// </summary>
		public Patch(Patch copy)
		{
			bundleName = copy.bundleName;
			size = copy.size;
			bundleVersion = copy.bundleVersion;
			applyVersion = copy.applyVersion;
			removeFolders = copy.removeFolders;
			if (removeFolders == null)
				removeFolders = new string[0];
		}
    }

	[Serializable]
	public class DownloadPatch : Patch
	{
		public string unZipPath;

		public DownloadPatch()
		{
		}

		public DownloadPatch(Patch copy) : base(copy)
		{
			// Every download unzips into the Music folder under Application.dataPath, whatever the
			// patch.
			unZipPath = $"{Application.dataPath}/{"Music"}";
		}
	}

    [Serializable]
    public class VersionData
    {
        public List<Patch> patchList;
        public int versionClient;
        public string patchUrl;

		public VersionData()
		{
			patchList = new List<Patch>();
		}

		/// <summary>
		/// Builds a fresh list of copied Patch objects, so changing the copy's entries leaves this
		/// object's entries untouched; removeFolders arrays are still shared.
		/// </summary>
		public VersionData Copy()
		{
			var data = new VersionData();
			data.patchList = new List<Patch>();
			for (int i = 0; i < patchList.Count; i++) {
				data.patchList.Add(new Patch(patchList[i]));
			}
			data.versionClient = versionClient;
			data.patchUrl = patchUrl;
			return data;
		}
	}

	

	public class VersionBundle : MonoBehaviour 
	{
		/// <summary>
		/// applyVersion of the last server patch, or -1 when the server lists none; set by Init.
		/// </summary>
		public static int musicVersion { get; private set; }
		public static string rootGamePath { get; private set; }
		public static string flagPath { get; private set; }
		public static string patchUrl { get; private set; }

		[SerializeField] private VersionData hubServerData;
        public VersionData server;
        public VersionData client;
        private string oldClientFilePath;
		private string clientFilePath;

		void Awake()
		{
			// Parent directory of Application.dataPath, which is where flagPath is placed.
			rootGamePath = Path.Combine(Path.GetDirectoryName(Application.dataPath));
			oldClientFilePath = Path.Combine(Application.dataPath, "ClientVersion.txt");
			clientFilePath = Path.Combine(Application.dataPath, "ClientInfo.txt");
            flagPath = Path.Combine(rootGamePath, "UpdateFlag.txt");
        }

		public bool Init(VersionData server)
		{
			this.server = server;
			patchUrl = server.patchUrl;

			// 클라이언트 버전 파일이 존재하거나 새버전 파일이 없다면 클라 초기화
			bool isReset = File.Exists(oldClientFilePath) || !File.Exists(clientFilePath);
			// The reset deletes the old record file and the whole music folder, including all
			// downloaded bundles.
			if (isReset) {
				if (File.Exists(oldClientFilePath))
					File.Delete(oldClientFilePath);
				if (Directory.Exists(Paths.rootMusicPath))
					Directory.Delete(Paths.rootMusicPath, true);
			}
			if (!Directory.Exists(Paths.rootMusicPath))
				Directory.CreateDirectory(Paths.rootMusicPath);
			// On first run or after a reset, an empty record is written so the read below always
			// finds a file.
			if (!File.Exists(clientFilePath)) {
				client = new VersionData();
				Save();
			}

			using (StreamReader sr = new StreamReader(clientFilePath)) {
				string encodeStr = sr.ReadToEnd().Trim();
				// The file holds encrypted JSON; Save writes it in the same form.
				string json = CryptManager.Decrypt(encodeStr);
				client = JsonUtility.FromJson<VersionData>(json);
			}
			// Dropping every entry makes GetPatchList treat all server patches as missing.
			if (isReset) {
				client.patchList.Clear();
				Save();
			}
			musicVersion = server.patchList.Count() <= 0 ? -1 : server.patchList.Last().applyVersion;

			return CheckClientUpdate();
        }

		private bool CheckClientUpdate()
		{
			if (File.Exists(flagPath)) {
				bool isClear = false;
				using (StreamReader sr = new StreamReader(flagPath)) {
					// "1" adopts the server's client version and deletes the flag; any other
					// content leaves the file in place.
					if (sr.ReadToEnd().Trim() == "1") {
						client.versionClient = server.versionClient;
						isClear = true;
						Save();
					}
				}
				if (isClear)
					File.Delete(flagPath);
			}

			// A newer server client version writes "0" to the flag file and returns true; an equal
			// or lower one returns false.
			if (server.versionClient > client.versionClient) {
				using (StreamWriter sw = new StreamWriter(flagPath))
					sw.Write(0);
				return true;
			} else
				return false;
		}

		public DownloadPatch[] GetPatchList()
		{
			List<DownloadPatch> result = new List<DownloadPatch>();
			// Slots are matched by index. With server bundle versions [2, 1, 3] and client
			// versions [2, 0], slot 1 (0 < 1) and the new slot 2 (0 < 3) are returned.
			for (int i = 0; i < server.patchList.Count; i++) {
				if (i >= client.patchList.Count) {
					// New slots start at bundleVersion 0, so any server version of 1 or more
					// downloads. These added entries are not saved here.
					var record = new Patch(server.patchList[i]) { bundleVersion = 0 };
					client.patchList.Add(record);
				}

				var clientPatch = client.patchList[i];
				var serverPatch = server.patchList[i];
				if (clientPatch.bundleVersion < serverPatch.bundleVersion) {
					result.Add(new DownloadPatch(serverPatch));
				}
			}
			return result.ToArray();
		}

		public void ApplyUpdate()
		{
			// client becomes the same object as server, so the saved file records every server
			// patch at its server bundle version.
			client = server;
			Save();
		}

		private void Save()
		{
			using (StreamWriter sw = new StreamWriter(clientFilePath)) {
				string json = JsonUtility.ToJson(client, true);
				sw.Write(CryptManager.Encrypt(json));
			}
		}
	}
}
