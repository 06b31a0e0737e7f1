/*
 * Picks a diff generator for project files under the System and IPI subfolders, with dedicated
 * generators for .idx and .plf files and the base default for all others. Each dedicated generator
 * fingerprints a file by reading a record that ends at a given end position, checking its
 * four-byte type id against the commit and close ids, and taking 16 identification bytes from it.
 * A fresh fingerprint starts at the file end, while TryGetFingerprintAt re-reads at a stored
 * fingerprint's position and keeps its size and timestamp. When no valid record is found, the
 * position becomes 0 and the data is empty.
 */
using System;
using System.IO;
using System.Globalization;
using Siemens.Automation.CommonServices.ProjectDelta;

namespace Siemens.Automation.ObjectFrame.FileStorage.Delta.PlugIn.PeData
{
	#region Handler

	[TypeKey("PeDataHandler")]
	[DeltaHandlerPattern(@"System\")]
	[DeltaHandlerPattern(@"IPI\*\")]
	internal class PeDataDeltaHandler : DeltaPlugInSimpleFileHandler
	{
		private readonly IDiffGenerator m_IdxDiffGen;
		private readonly IDiffGenerator m_PlfDiffGen;

		public PeDataDeltaHandler(DiffGeneratorFactory diffGeneratorFactory)
			: base(diffGeneratorFactory)
		{
			// The keys equal the TypeKey values of the generators below, and both generators are
			// fetched once here and reused for every file.
			m_IdxDiffGen = diffGeneratorFactory.GetDiffGenerator("idx_gen");
			m_PlfDiffGen = diffGeneratorFactory.GetDiffGenerator("plf_gen");
		}
		
		protected override IDiffGenerator GetDiffGeneratorByFile(ProjectFile file)
		{
			if (file == null)
			{
				throw new ArgumentNullException("file");
			}
			
			// The extension is lowered with the invariant culture, so ".IDX" also matches; any
			// other extension falls back to DefaultDiffGen.
			switch (file.Extension.ToLower(CultureInfo.InvariantCulture))
			{
				case ".idx":
					return m_IdxDiffGen;
				case ".plf":
					return m_PlfDiffGen;
				default:
					return DefaultDiffGen;
			}
		}
	}

	#endregion

	#region Diff Generator
	[TypeKey("idx_gen")]
	internal class IdxDiffGenerator : FileDiffGenerator, IDiffGenerator
	{
		private const int c_TypeIdClosePoint = 0x70015;
		private const int c_TypeIdCommitPoint = 0x70014;

		private const int c_TypeIdPositionFromStart = 0;
		private const int c_TypeIdLength = 4;
		private const int c_FileMarkerIdDataPositionFromStart = 12;
		private const int c_FileMarkerIdDataLength = 16;

		private const int c_DynamicCommitPointSizePositionFromEnd = 5;
		private const int c_DynamicCommitPointSizeLength = 4;
		private const int c_FixedSizeOfCommitPoint = 87;
		private const int c_MinimumCommitPointSize = 139;
		private const int c_ClosePointSize = 38;

		public override Fingerprint GetFingerprint(ProjectFile file)
		{
			if (file == null)
			{
				throw new ArgumentNullException("file");
			}

			// -1 for the end position and the size means the file end and the current stream
			// length are used.
			return GetFingerprint(file, -1, -1, file.LastWrite);
		}

		protected override bool TryGetFingerprintAt(ProjectFile file, Fingerprint other, out Fingerprint fingerprint)
		{
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}
			if (file == null)
			{
				throw new ArgumentNullException("file");
			}
			FileFingerprint dataFp = other as FileFingerprint;
			if (dataFp == null)
			{
				throw new ArgumentException("The given Fingerprint is not a FileFingerprint!", "other");
			}

			fingerprint = GetFingerprint(file, dataFp.Position, dataFp.FileSize, dataFp.FileLastWrite);
			// This is true only when a record was found, because the search sets the position to 0
			// otherwise.
			return ((FileFingerprint)fingerprint).Position > 0;
		}

		private FileFingerprint GetFingerprint(ProjectFile file, long endPosition, long fileSize, DateTime lastWrite)
		{
			IdxFingerprint data = new IdxFingerprint();
			using (Stream fileStream = GetStreamFactory().OpenFileToRead(file.FullPath))
			{
				data.SetData(GetFileMarkerIdentificationData(fileStream, ref endPosition));
				data.Position = endPosition;
				data.RelativePath = file.RelativePath;
				// A passed size other than -1 is kept, so re-reading at an older position reports
				// the old size rather than the current length.
				data.FileSize = fileSize != -1 ? fileSize : fileStream.Length;
				data.FileLastWrite = lastWrite;
			}
			return data;
		}

		private byte[] GetFileMarkerIdentificationData(Stream fileStream, ref long fileMarkerEndPosition)
		{
			// If the end is -1, the search runs back from the end of the file.
			if (fileMarkerEndPosition == -1)
			{
				fileMarkerEndPosition = fileStream.Length;
			}
			// The commit-point layout is tried first. With an end of 200 and a size field at
			// offset 195 holding 52, the record is 52 + 87 = 139 bytes, it starts at 61, its id is
			// read at 61 and its data at 73.
			if ((fileMarkerEndPosition >= c_MinimumCommitPointSize) && (fileMarkerEndPosition <= fileStream.Length))
			{
				fileStream.Position = fileMarkerEndPosition - c_DynamicCommitPointSizePositionFromEnd;
				// The size field holds only the variable part of the record, so the fixed part is
				// added to get the full length.
				int commitPointSize = BitConverter.ToInt32(ReadFromStream(fileStream, c_DynamicCommitPointSizeLength), 0) + c_FixedSizeOfCommitPoint;
				long startPos = fileMarkerEndPosition - commitPointSize;
				if (ContainsCommitOrClose(fileStream, startPos))
				{
					return ReadFileMarkerIdentificationData(fileStream, startPos);
				}
			}
			// A close point has a fixed length. With an end of 200 it starts at 162 and its data
			// is read at 174.
			if ((fileMarkerEndPosition >= c_ClosePointSize) && (fileMarkerEndPosition <= fileStream.Length))
			{
				long startPos = fileMarkerEndPosition - c_ClosePointSize;
				if (ContainsCommitOrClose(fileStream, startPos))
				{
					return ReadFileMarkerIdentificationData(fileStream, startPos);
				}
			}
			// Zero marks "not found". TryGetFingerprintAt depends on this when it tests Position >
			// 0.
			fileMarkerEndPosition = 0;
			return new byte[0];
		}

		private byte[] ReadFileMarkerIdentificationData(Stream fileStream, long fileMarkerStartPosition)
		{
			fileStream.Position = fileMarkerStartPosition + c_FileMarkerIdDataPositionFromStart;
			return ReadFromStream(fileStream, c_FileMarkerIdDataLength);
		}

		private bool ContainsCommitOrClose(Stream fileStream, long startPosition)
		{
			// A negative start means the size field claimed more bytes than lie before the end.
			if (startPosition < 0)
			{
				// Don't include broken commit points
				return false;
			}
			// Even a commit point is only checked against the close-point length here.
			if (startPosition + c_ClosePointSize > fileStream.Length)
			{
				// Don't include truncated commit points
				return false;
			}

			// The id sits at the very start of an idx record.
			fileStream.Position = startPosition + c_TypeIdPositionFromStart;
			int id = BitConverter.ToInt32(ReadFromStream(fileStream, c_TypeIdLength), 0);
			return ((id == c_TypeIdClosePoint) || (id == c_TypeIdCommitPoint));
		}

		private byte[] ReadFromStream(Stream fileStream, int readCount)
		{
			byte[] data = new byte[readCount];
			// This reads from the current position, so every caller sets Position first.
			fileStream.Read(data, 0, readCount);
			return data;
		}
	}

	[TypeKey("plf_gen")]
	internal class PlfDiffGenerator : FileDiffGenerator, IDiffGenerator
	{
		private const int c_TypeIdClosePoint = 0x70015;
		private const int c_TypeIdCommitPoint = 0x70014;

		/// <summary>
		/// Unlike idx, the plf type id sits four bytes into the record, and the data sits at offset
		/// 28.
		/// </summary>
		private const int c_TypeIdPositionFromStart = 4;
		private const int c_TypeIdLength = 4;
		private const int c_FileMarkerIdDataPositionFromStart = 28;
		private const int c_FileMarkerIdDataLength = 16;

		private const int c_DynamicFileMarkerSizePositionFromEnd = 37;
		private const int c_DynamicFileMarkerSizeLength = 4;
		private const int c_FixedSizeOfFileMarker = 81;
		private const int c_MinimumFileMarkerSize = 133;

		public override Fingerprint GetFingerprint(ProjectFile file)
		{
			if (file == null)
			{
				throw new ArgumentNullException("file");
			}

			return GetFingerprint(file, -1, -1, file.LastWrite);
		}

		protected override bool TryGetFingerprintAt(ProjectFile file, Fingerprint other, out Fingerprint fingerprint)
		{
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}
			if (file == null)
			{
				throw new ArgumentNullException("file");
			}
			FileFingerprint dataFp = other as FileFingerprint;
			if (dataFp == null)
			{
				throw new ArgumentException("The given Fingerprint is not a FileFingerprint!", "other");
			}

			fingerprint = GetFingerprint(file, dataFp.Position, dataFp.FileSize, dataFp.FileLastWrite);
			return ((FileFingerprint)fingerprint).Position > 0;
		}

		private FileFingerprint GetFingerprint(ProjectFile file, long endPosition, long fileSize, DateTime lastWrite)
		{
			PlfFingerprint data = new PlfFingerprint();
			using (Stream fileStream = GetStreamFactory().OpenFileToRead(file.FullPath))
			{
				data.SetData(GetFileMarkerIdentificationData(fileStream, ref endPosition));
				data.Position = endPosition;
				data.RelativePath = file.RelativePath;
				data.FileSize = fileSize != -1 ? fileSize : fileStream.Length;
				data.FileLastWrite = lastWrite;
			}
			return data;
		}

		private byte[] GetFileMarkerIdentificationData(Stream fileStream, ref long fileMarkerEndPosition)
		{
			if (fileMarkerEndPosition == -1)
			{
				fileMarkerEndPosition = fileStream.Length;
			}
			// Only one record layout is tried. There is no fixed-length close-point fallback, so a
			// short or mismatched tail gives position 0.
			if ((fileMarkerEndPosition >= c_MinimumFileMarkerSize) && (fileMarkerEndPosition <= fileStream.Length))
			{
				fileStream.Position = fileMarkerEndPosition - c_DynamicFileMarkerSizePositionFromEnd;
				// The size is read 37 bytes before the end. For example, a value of 52 plus the
				// fixed 81 gives 133, and with an end of 300 the record starts at 167.
				int fileMarkerSize = BitConverter.ToInt32(ReadFromStream(fileStream, c_DynamicFileMarkerSizeLength), 0) + c_FixedSizeOfFileMarker;
				long startPos = fileMarkerEndPosition - fileMarkerSize;
				if (ContainsCommitOrClose(fileStream, startPos))
				{
					fileStream.Position = startPos + c_FileMarkerIdDataPositionFromStart;
					return ReadFromStream(fileStream, c_FileMarkerIdDataLength);
				}
			}

			fileMarkerEndPosition = 0;
			return new byte[0];
		}

		private bool ContainsCommitOrClose(Stream fileStream, long startPosition)
		{
			if (startPosition < 0)
			{
				// Don't include broken commit points
				return false;
			}
			// The bound here uses the minimum marker size of 133, so a start within 133 bytes of
			// the stream end is rejected.
			if (startPosition + c_MinimumFileMarkerSize > fileStream.Length)
			{
				// Don't include truncated commit points
				return false;
			}

			fileStream.Position = startPosition + c_TypeIdPositionFromStart;
			int id = BitConverter.ToInt32(ReadFromStream(fileStream, c_TypeIdLength), 0);
			return ((id == c_TypeIdClosePoint) || (id == c_TypeIdCommitPoint));
		}

		private byte[] ReadFromStream(Stream fileStream, int readCount)
		{
			byte[] data = new byte[readCount];
			fileStream.Read(data, 0, readCount);
			return data;
		}
	}
	#endregion

	#region Identifiers
	/// <summary>
	/// Both fingerprint types add no members. Their distinct TypeKeys are the only thing that tells
	/// idx data from plf data.
	/// </summary>
	[TypeKey("idx")]
	internal class IdxFingerprint : DataFingerprint { }

	[TypeKey("plf")]
	internal class PlfFingerprint : DataFingerprint { }
	#endregion
}
