using System;
using System.Text;
using System.Threading.Tasks;
using Brinolor.BeaconsLib;
using PCLStorage;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Android.OS;
using Plugin.Messaging;
using static Brinolor.Scanner.Localisation;

namespace Brinolor.Scanner.Database
{
	public static class ExportsCommon
	{
		public const string ExportsFolderName = "BRINOLOR.Exports";

		/// <summary>
		/// Returns the full path of the written file. Characters not allowed in file names become
		/// '_'.
		/// </summary>
		public static async Task<String> SaveFile(BrinolorBeaconBase t_Beacon, String t_lp_FileName, String t_lp_Content)
		{
			foreach (var item in Path.GetInvalidFileNameChars())
			{
				t_lp_FileName = t_lp_FileName.Replace(item, '_');
			}
			var beaconFolder = await GetBeaconFolder(t_Beacon);
			var file = await beaconFolder.CreateFileAsync(t_lp_FileName, CreationCollisionOption.ReplaceExisting);
			await file.WriteAllTextAsync(t_lp_Content);
			return file.Path;
		}

		private static async Task<IFolder> GetBeaconFolder(BrinolorBeaconBase t_Beacon)
		{
			String dirName = t_Beacon.Name;
			// Colons are replaced on their own, before the loop; for example, a name "AA:BB"
			// becomes the folder "AA-BB".
			dirName = dirName.Replace(':', '-');
			foreach (var item in Path.GetInvalidFileNameChars())
			{
				dirName = dirName.Replace(item, '_');
			}

			var wellknownPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
			return await (await (await FileSystem.Current.GetFolderFromPathAsync(wellknownPath))
				.CreateFolderAsync(ExportsFolderName, CreationCollisionOption.OpenIfExists))
				.CreateFolderAsync(dirName, CreationCollisionOption.OpenIfExists);
		}

		private static async Task<IFolder> GetZipFolder(){ 
			var wellknownPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
			return await (await (await FileSystem.Current.GetFolderFromPathAsync(wellknownPath))
				.CreateFolderAsync(ExportsFolderName, CreationCollisionOption.OpenIfExists))
				.CreateFolderAsync("Zipped", CreationCollisionOption.OpenIfExists);
		}

		public static async Task ExportZip(BrinolorBeaconBase t_Beacon)
		{
			using (MemoryStream zipStream = new MemoryStream())
			{
				var folder = await GetBeaconFolder(t_Beacon);
				using (ZipOutputStream zos = new ZipOutputStream(zipStream))
				{
					// Zip64 extensions are turned off, and the compression level is 6 on a scale
					// of 0 to 9.
					zos.UseZip64 = UseZip64.Off;
					zos.SetLevel(6);

					var files = (await folder.GetFilesAsync()); // Files added in directory
					foreach (var file in files)
					{
						// Any .zip file in the beacon folder is left out of the archive.
						if (Path.GetExtension(file.Path).ToLower() == ".zip")
							continue;

						var entry = new ZipEntry(file.Name);
						zos.PutNextEntry(entry);

						using (var stream = await file.OpenAsync(PCLStorage.FileAccess.Read))
							await stream.CopyToAsync(zos);
						zos.CloseEntry();
					}
					// Without this, disposing zos would close zipStream, which is read again
					// below.
					zos.IsStreamOwner = false;
					await zos.FlushAsync();
					zos.Finish();
				}

				// The archive name is fixed, so each export replaces the previous one.
				IFile zipFile = await (await GetZipFolder()).CreateFileAsync("Zipped.zip", CreationCollisionOption.ReplaceExisting);
				using (Stream fileHandler = await zipFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
				{
					// Writing left the stream at its end, so it is rewound before copying out.
					zipStream.Position = 0;
					await zipStream.CopyToAsync(fileHandler);
				}

				//Create the Plugin.Messageing.IEmailMessage
				var email = Plugin.Messaging.CrossMessaging.Current.EmailMessenger;
				// When no mail client is available, the archive is only saved. The subject line is
				// the beacon name plus the current local time.
				if (email.CanSendEmail)
				{
					var emailMessenger = new Plugin.Messaging.EmailMessageBuilder()
  .Subject(t_Beacon.Name + " ( " + DateTime.Now.ToString() + " )")
  .BodyAsHtml(Translation.GetString("shareMailMsg"))
  .WithAttachment(zipFile.Path, @"application/zip")
  .Build();

					email.SendEmail(emailMessenger);
				}
			}
		}
	}
}
