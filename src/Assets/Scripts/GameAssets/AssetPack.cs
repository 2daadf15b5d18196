/*
 * Reads and writes a single-asset pack made of a 16-byte prefix, then a header that may be
 * XOR-scrambled, then the payload chunks. The prefix holds the magic, version, platform, file
 * type, header size, header encryption, seed and two reserved bytes. Open checks the prefix,
 * ReadHeader seeks back to byte 8 to parse and cache the header, and ReadData uses the header's
 * chunk table to seek, inflate and join the payload. A failure in any of these calls Close, which
 * drops the reader and the cached header, and then stores a message in error. The static Write
 * builds the same layout and shares the string, CRC-32 and XOR helpers with the reader.
 */
using System.Text;
using System.IO;
using System.Collections.Generic;
using System;

using UnityEngine;

namespace QuavoTo
{
	public class AssetPack
	{
		/// <summary>
		/// Compared with the first four bytes of the stream read as a UInt32; Write emits the same
		/// four characters at the start of the file.
		/// </summary>
		private static readonly uint m_magic = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("GADP"), 0);

		private BinaryReader m_reader;
		/// <summary>
		/// Filled by ReadHeader and reset to null by Close, so a header that failed halfway through
		/// parsing is never handed back from the cache.
		/// </summary>
		private AssetPack.Header m_header;

		public string error { private set; get; }
		public int version { private set; get; }
		public TargetPlatform targetPlatform { private set;  get;}
		public FileType fileType { private set; get; }


		public bool Open(byte[] data)
		{
			return Open(new BinaryReader(new MemoryStream(data)));
		}

		/// <summary>
		/// Clears any previous state first, then takes ownership of r: Close disposes it on every
		/// failure path and on later Close calls.
		/// </summary>
		public bool Open(BinaryReader r)
		{
			Close();
			m_reader = r;
			if(m_reader == null)
			{
				Close();
				// error is set after Close because Close clears it; the same order is kept on
				// every failure path below.
				error = "invalid reader";
				return false;
			}

			try
			{
				// マジックバイトが一致するか  
				var magic = r.ReadUInt32();
				if(magic != m_magic)
				{
					Close();
					error = "not a gadp pack";
					return false;
				}

				// バージョンが範囲内か  
				version = r.ReadUInt16();
				// Versions 0 and 1 are accepted, and any higher version is rejected before the
				// remaining prefix bytes are read.
				if(version > 1 /* 対応バージョン */)
				{
					Close();
					error = "incompatible version";
					return false;
				}

				targetPlatform = (TargetPlatform)r.ReadByte();
				fileType = (FileType)r.ReadByte();
			}
			catch(IOException e)
			{
				// A truncated stream raises EndOfStreamException, which derives from IOException,
				// so short input ends here with its message in error.
				Close();
				error = e.Message;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Parses the header once and caches it, so later calls return the same object without
		/// touching the stream; ReadData calls this itself, so callers can skip it.
		/// </summary>
		public AssetPack.Header ReadHeader()
		{
			if(m_header != null)
			{
				return m_header;
			}

			if(m_reader == null)
			{
				error = "invalid reader";
				return null;
			}

			m_header = new AssetPack.Header();
			try
			{
				// Bytes 8 to 15 of the prefix hold the header size, the header encryption type,
				// the XOR seed and two reserved bytes, and the header body starts at byte 16.
				m_reader.BaseStream.Seek(8, SeekOrigin.Begin);
				int packSize = m_reader.ReadInt32();
				var headerEncryption = (EncryptionType)m_reader.ReadByte();
				byte enc_seed = m_reader.ReadByte();

				long streamLength = m_reader.BaseStream.Length;
				// The 16L forces long arithmetic so a huge packSize cannot wrap; for example,
				// packSize 40 needs a stream of at least 56 bytes.
				if(packSize < 0 || 16L + packSize > streamLength)
				{
					Close();
					error = "invalid header size";
					return null;
				}

				m_reader.BaseStream.Seek(16, SeekOrigin.Begin);
				var pack = m_reader.ReadBytes(packSize);
				// ReadBytes returns fewer bytes at end of stream instead of throwing, so the
				// length is checked again.
				if(pack.Length != packSize)
				{
					Close();
					error = "invalid header size";
					return null;
				}
				switch(headerEncryption)
				{
				case EncryptionType.UNENCRYPTED: break;
				case EncryptionType.SIMPLE_XOR:
					// XOR with the same key is its own inverse, so calling the routine with the
					// stored seed restores the header that Write scrambled.
					XOREncryption(enc_seed, pack);
					break;
				default:
					Close();
					error = "unsupported header encryption";
					return null;
				}

				var packReader = new BinaryReader(new MemoryStream(pack));

				m_header.name = ReadString(packReader);
				m_header.dataSize = packReader.ReadUInt32();
				m_header.dataCRC32 = packReader.ReadUInt32();
				m_header.dataCompression = (CompressionType)packReader.ReadByte();
				m_header.dataEncryption = (EncryptionType)packReader.ReadByte();
				ushort dataSplits = packReader.ReadUInt16();

				if(m_header.dataSize > int.MaxValue)
				{
					Close();
					error = "invalid data size";
					return null;
				}

				// DataEntry is a struct, so the loop writes fields into the array elements through
				// the index rather than into copies.
				m_header.m_dataEntries = new Header.DataEntry[dataSplits];
				// Stored offsets are relative to the payload, which follows the prefix and header;
				// packSize 40 gives a base of 56, so a stored offset of 0 becomes 56.
				uint packOffset = 0x10 + (uint)packSize;
				uint unpackOffset = 0;
				for(uint i = 0; i < dataSplits; ++i)
				{
					ulong packedOffset = (ulong)packReader.ReadUInt32() + packOffset;
					uint packedSize = packReader.ReadUInt32();
					uint unpackedSize = packReader.ReadUInt32();
					// packedOffset is ulong so its sum cannot wrap, and the subtraction cannot
					// underflow because earlier checks keep unpackOffset at or below dataSize.
					if(packedSize > int.MaxValue
						|| packedOffset + packedSize > (ulong)streamLength
						|| unpackedSize > m_header.dataSize - unpackOffset)
					{
						Close();
						error = "invalid data entry";
						return null;
					}

					m_header.m_dataEntries[i].packedOffset = (uint)packedOffset;
					m_header.m_dataEntries[i].unpackedOffset = unpackOffset;
					m_header.m_dataEntries[i].packedSize = packedSize;
					m_header.m_dataEntries[i].unpackedSize = unpackedSize;
					m_header.m_dataEntries[i].crc32 = packReader.ReadUInt32();
					unpackOffset += m_header.m_dataEntries[i].unpackedSize;
				}

				// With several chunks the unpacked sizes must add up to exactly dataSize, since
				// ReadData copies them into a buffer of that size; a single chunk is returned as
				// is and skips this check.
				if(dataSplits > 1 && unpackOffset != m_header.dataSize)
				{
					Close();
					error = "invalid data size";
					return null;
				}

				// Whatever follows the chunk table up to packSize is kept as raw metadata and is
				// parsed only when Header.meta is first read.
				m_header.m_metaData = packReader.ReadBytes((int)(packSize - packReader.BaseStream.Position));
			}
			catch(IOException e)
			{
				Close();
				error = e.Message;
				return null;
			}

			return m_header;
		}

		/// <summary>
		/// Returns the whole payload, decompressed: a single chunk is returned directly, while
		/// several are inflated and copied to their unpackedOffset in a buffer of dataSize; with
		/// zero chunks the result is null and error is not set.
		/// </summary>
		public byte[] ReadData()
		{
			var hdr = ReadHeader();
			if(hdr == null)
			{
				return null;
			}

			bool isSplitted = hdr.m_dataEntries.Length > 1;

			byte[] joinedData = isSplitted ? new byte[hdr.dataSize] : null;

			try
			{
				foreach(Header.DataEntry e in hdr.m_dataEntries)
				{
					m_reader.BaseStream.Seek(e.packedOffset, SeekOrigin.Begin);
					byte[] data = m_reader.ReadBytes((int)e.packedSize);
					switch(hdr.dataCompression)
					{
					case CompressionType.RAW: break;
					case CompressionType.DEFLATE:
						data = Ionic.Zlib.ZlibStream.UncompressBuffer(data);
						break;
					}

					if(isSplitted)
					{
						// A chunk may inflate to more than its unpackedSize, and only that many
						// bytes are copied, but fewer bytes means the pack is rejected.
						if(data.Length < e.unpackedSize)
						{
							Close();
							error = "invalid data size";
							return null;
						}
						Buffer.BlockCopy(data, 0, joinedData, (int)e.unpackedOffset, (int)e.unpackedSize);
					}
					else
					{
						return data;
					}
				}

				return joinedData;
			}
			catch(IOException e)
			{
				Close();
				error = e.Message;
				return null;
			}
		}

		/// <summary>
		/// Also closes the stream under the reader; targetPlatform and fileType keep their last
		/// values, while version and error are reset.
		/// </summary>
		public void Close()
		{
			if(m_reader != null)
			{
				m_reader.Close();
			}

			m_reader = null;
			m_header = null;
			version = 0;
			error = null;
		}

		public class Header
		{
			private Dictionary<string, string> m_meta;

			/// <summary>
			/// Layout: a UInt16 pair count followed by length-prefixed UTF-8 key and value strings.
			/// </summary>
			internal byte[] m_metaData;
			internal DataEntry[] m_dataEntries;

			public string name{ get; internal set; }
			public uint dataSize{ get; internal set; }
			public uint dataCRC32{ get; internal set; }
			public CompressionType dataCompression{ get; internal set; }
			public EncryptionType dataEncryption{ get; internal set; }

			/// <summary>
			/// Parsed on first access and then cached; it returns null when no metadata bytes were
			/// read, and a duplicate key makes Dictionary.Add throw.
			/// </summary>
			public Dictionary<string, string> meta
			{
				get
				{
					ParseMeta();
					return m_meta;
				}
			}

			/// <summary>
			/// A stored CRC of 0 is what Write stores when calculateCRC32 is false, so any data
			/// passes in that case.
			/// </summary>
			public bool CheckCRC32(byte[] data)
			{
				if(dataCRC32 == 0)
				{
					return true;
				}

				return GetCRC32(data, 0, (uint)data.Length) == dataCRC32;
			}

			private void ParseMeta()
			{
				if(m_meta != null || m_metaData == null)
				{
					return;
				}

				m_meta = new Dictionary<string, string>();
				BinaryReader r = new BinaryReader(new MemoryStream(m_metaData));
				uint num = r.ReadUInt16();
				for(uint i = 0; i < num; ++i)
				{
					var k = ReadString(r);
					var v = ReadString(r);

					m_meta.Add(k, v);
				}
			}


			internal struct DataEntry
			{
				public uint packedOffset;
				public uint unpackedOffset;
				public uint packedSize;
				public uint unpackedSize;
				public uint crc32;
			}
		}

		public enum TargetPlatform
		{
			NOT_SET = 0,
			UNIVERSAL = 1
		}

		public enum FileType
		{
			UNKNOWN
		}

		public enum CompressionType
		{
			RAW,
			DEFLATE,
		}

		public enum EncryptionType
		{
			UNENCRYPTED,
			SIMPLE_XOR,
		}


		/*        write         */

		static System.Random m_random = new System.Random();

		/// <summary>
		/// 書き出す
		/// </summary>
		public static bool Write(
								 BinaryWriter writer,
								 string name,
								 byte[] data,
								 Dictionary<string, string> meta = null,
								 CompressionType compressionType = CompressionType.DEFLATE,
								 EncryptionType headerEncryptionType = EncryptionType.SIMPLE_XOR,
								 EncryptionType dataEncryptionType = EncryptionType.UNENCRYPTED,
								 uint dataSplitSize = 0, /* 0 is unlimited */
								 bool calculateCRC32 = false,
								 TargetPlatform targetPlatform = TargetPlatform.NOT_SET,
								 FileType fileType = FileType.UNKNOWN)
		{
			// The header is built in a MemoryStream first because its length must be written into
			// the prefix ahead of it; the payload is written last.
			try
			{
				uint dataSize = (uint)data.Length;
				uint dataCRC32 = calculateCRC32 ? GetCRC32(data, 0, (uint)data.Length) : 0;

				MemoryStream ms = new MemoryStream();
				BinaryWriter bw = new BinaryWriter(ms);
				WriteString(bw, name);
				bw.Write(dataSize);
				bw.Write(dataCRC32);
				bw.Write((byte)compressionType);
				bw.Write((byte)dataEncryptionType);

				// This rounds up: 10 bytes with dataSplitSize 4 gives (9 / 4) + 1 = 3 chunks of 4,
				// 4 and 2 bytes.
				uint numSplits = dataSplitSize == 0 ? 1 : ((dataSize - 1) / dataSplitSize) + 1;

				bw.Write((ushort)numSplits);

				uint dataOffset = 0;
				for(uint i = 0; i < numSplits; ++i)
				{
					// The chunk's unpacked position is stored and the reader treats it as a packed
					// offset, which matches because RAW chunks are stored unchanged and in order,
					// and DEFLATE allows only one chunk at offset 0.
					bw.Write(dataOffset);
					uint chunkSize = dataSize;
					if(dataSplitSize > 0)
					{
						chunkSize = (i + 1) < numSplits ? dataSplitSize : dataSize - dataOffset;
					}

					var chunkCRC32 = calculateCRC32 ? GetCRC32(data, dataOffset, chunkSize) : 0;

					switch(compressionType)
					{
					case CompressionType.RAW:
						bw.Write(chunkSize);
						break;
					case CompressionType.DEFLATE:
						// The whole buffer is compressed at once, so DEFLATE allows only a single
						// chunk; at this point nothing has yet been written to writer.
						if(numSplits > 1)
						{
							return false;
						}

						data = Ionic.Zlib.ZlibStream.CompressBuffer(data);
						bw.Write((uint)data.Length);
						break;
					default:
						return false;
					}

					// This is the unpacked size; for RAW it equals the packed size written just
					// above.
					bw.Write(chunkSize);
					bw.Write(chunkCRC32);

					dataOffset += chunkSize;
				}

				if(meta != null)
				{
					bw.Write((ushort)meta.Count);
					foreach(var kv in meta)
					{
						WriteString(bw, kv.Key);
						WriteString(bw, kv.Value);
					}
				}
				else
				{
					bw.Write((UInt16)0);
				}

				// Write encrypted header into writer
				byte seed = (byte)(m_random.Next() % 255);
				// The seed, in the range 0 to 254, goes into the prefix so the reader can
				// regenerate the same key, and the header's length is unchanged by XOR.
				var headerData = ms.ToArray();
				switch(headerEncryptionType)
				{
				case EncryptionType.UNENCRYPTED: break;
				case EncryptionType.SIMPLE_XOR:
					XOREncryption(seed, headerData);
					break;
				}

				// MAGIC
				writer.Write("GADP".ToCharArray());
				// VER
				writer.Write((ushort)1);
				writer.Write((byte)targetPlatform);
				writer.Write((byte)fileType);
				// HEADER_SIZE
				writer.Write((uint)ms.Length);
				// HEADER_ENCRYPT
				writer.Write((byte)headerEncryptionType);
				// ENCRYPT_SEED
				writer.Write(seed);
				// RESERVED
				byte[] reserved = new byte[2];
				// The two reserved bytes pad the prefix to 16 bytes, which is where ReadHeader
				// expects the header to start.
				writer.Write(reserved);

				// Write the encrypted header
				writer.Write(headerData);

				// Write the data
				writer.Write(data);
				// The caller's writer and its stream are closed both on success and on
				// IOException.
				writer.Close();
			}
			catch(IOException)
			{
				writer.Close();
				return false;
			}

			return true;
		}

		/// <summary>
		/// The byte count is cast to UInt16, so this holds only strings of up to 65535 UTF-8 bytes.
		/// </summary>
		private static void WriteString(BinaryWriter bw, string s)
		{
			var bytes = Encoding.UTF8.GetBytes(s);
			bw.Write((ushort)bytes.Length);
			bw.Write(bytes);
		}

		private static string ReadString(BinaryReader br){
			ushort len = br.ReadUInt16();
			byte[] bytes = br.ReadBytes(len);
			return Encoding.UTF8.GetString(bytes);
		}

		static uint[] CRC32Table;

		/// <summary>
		/// Computes standard CRC-32 (reflected polynomial 0xEDB88320, starting from and finally
		/// XORed with all ones) over data[offset, offset + size), building the 256-entry table on
		/// first use.
		/// </summary>
		public static uint GetCRC32(byte[] data, uint offset, uint size)
		{
			if(CRC32Table == null)
			{
				CRC32Table = new uint[256];
				for(uint i = 0; i < 256; ++i)
				{
					uint v = i;
					for(int b = 0; b < 8; ++b)
					{
						v = (v & 1) != 0 ? (v >> 1) ^ 0xEDB88320 : v >> 1;
					}

					CRC32Table[i] = v;
				}
			}

			var crc32 = (UInt32)0xFFFFFFFF;
			for(uint i = offset; i < (offset + size); ++i)
			{
				crc32 = (crc32 >> 8) ^ CRC32Table[data[i] ^ crc32 & 0xFF];
			}

			return crc32 ^ 0xFFFFFFFF;
		}

		/// <summary>
		/// MSWS暗号化の疑似乱数で元データをゴニョゴニョする
		/// </summary>
		private static ulong MSWS(ulong x, ulong w)
		{
			x *= x;
			x += w += 0xb5ad4eceda1ce2a9UL;
			return (x >> 32) | (x << 32);
		}

		/// <summary>
		/// Derives a 68-byte key from the seed, 4 bytes from the low 32 bits of each of 17 MSWS
		/// steps after one warm-up step, and XORs the data in place, repeating the key every 68
		/// bytes.
		/// </summary>
		private static void XOREncryption(byte seed, byte[] data)
		{
			const int size = 4 * 17;
			const ulong mws_w = 0b100111;
			var key = new byte[size];
			ulong mws_x = seed;
			ulong mws_y = mws_w;

			mws_x = MSWS(mws_x, mws_y);
			for(int i = 0; i < size / 4; ++i)
			{
				mws_x = MSWS(mws_x, mws_y);

				var bytes = BitConverter.GetBytes((uint)mws_x);
				for(int k = 0; k < 4; ++k)
				{
					key[i * 4 + k] = bytes[k];
				}
			}

			for(ulong i = 0; i < (ulong)data.Length; ++i)
			{
				data[i] = (byte)(data[i] ^ key[i % (ulong)key.Length]);
			}
		}
	}


}
