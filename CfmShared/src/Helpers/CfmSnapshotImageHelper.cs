namespace CfmShared.Helpers {
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Runtime;
	using NLog;

	public class CfmSnapshotImageHelper {

		private static readonly Logger log = LogManager.GetCurrentClassLogger();

		public static void SetSnapshotMetadata(Image snapshotImage, string snapshotDescription)
		{
			// Fake metadata.

			// The PropertyItems list is empty?!
			Bitmap fakeMetadata = CfmShared.Properties.Resources.fake_metadata;
			PropertyItem[] templateItems = fakeMetadata.PropertyItems;
			// Without a template no metadata can be written, so the assertion reports it and the
			// image is left unchanged.
			if(templateItems.Length == 0) {
				Trace.Assert(false);
				return;
			}

			// Setup metadata contents.
			PropertyItem templateItem = templateItems[0];
			string valueArtist = "CFM 3.0";
			string valueCopyright = "Sample Devices - a division of Zalrorio";
			string valueSubject = "CFM 3.0";
			string valueKeywords = "CFM 3.0";
			DateTime dt = DateTime.Now;
			// Uses the current culture's short date and long time patterns.
			string valueDateTaken = string.Format("{0} {1}", dt.ToShortDateString(), dt.ToLongTimeString());

			// Associate the metadata with the PNG image.
			CfmImageHelper imageHelper = new CfmImageHelper(templateItem);
			imageHelper.SetMetadataString(snapshotImage, CfmImageHelper.PropertyTag.Artist, valueArtist);
			imageHelper.SetMetadataString(snapshotImage, CfmImageHelper.PropertyTag.Copyright, valueCopyright);
			imageHelper.SetMetadataString(snapshotImage, CfmImageHelper.PropertyTag.ExifDTOriginal, valueDateTaken);
			imageHelper.SetMetadataUnicode(snapshotImage, CfmImageHelper.PropertyTag.XPComment, snapshotDescription);
			imageHelper.SetMetadataUnicode(snapshotImage, CfmImageHelper.PropertyTag.XPAuthor, valueArtist);
			imageHelper.SetMetadataUnicode(snapshotImage, CfmImageHelper.PropertyTag.XPKeywords, valueKeywords);
			imageHelper.SetMetadataUnicode(snapshotImage, CfmImageHelper.PropertyTag.XPSubject, valueSubject);
		}
	}
}
