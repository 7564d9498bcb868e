/*
 * Looks up XML fragments by string key in the binary hash file written by
 * XmlDictionaryFileWriter.Save. The file holds a version int, a table size int, one long offset
 * per bucket, and then bucket chains of key and XML strings that end with an empty string. Each
 * call opens the file, hashes the key to a bucket, jumps to that bucket's offset and scans for the
 * key. Any exception makes the indexer return null and ContainsKey return false.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	/// <summary>
	/// XML辞書ファイルリーダークラス
	/// </summary>
	internal class XmlDictionaryFileReader
	{
		/// <summary>
		/// ファイルパス
		/// </summary>
		private string path;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="path">ファイルパス</param>
		public XmlDictionaryFileReader(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// indexerプロパティ
		/// </summary>
		/// <param name="key">Key値</param>
		/// <returns>Value値</returns>
		public XElement this[string key]
		{
			get {
				try
				{
			  		using (var fileStream = new FileStream(this.path, FileMode.Open, FileAccess.Read, FileShare.Read))
			  		using (var reader = new BinaryReader(fileStream))
			  		{
			    		var version = reader.ReadInt32();
			    		var dictionarySize = reader.ReadInt32();
			    		// The bucket must be computed exactly as the writer computed it, or the
			    		// lookup reads the wrong offset. C# remainder keeps the hash's sign, so a
			    		// hash of -10 with size 17 gives -10, which becomes 7.
			    		var index = key.GetHashCode() % dictionarySize;
			    		if (index < 0) { index += dictionarySize; }
						else if (index >= dictionarySize) { index -= dictionarySize; }

			    		// readerをインデックス位置まで移動
			    		fileStream.Position += index * sizeof(long);

			    		var streamPosition = reader.ReadInt64();
			    		// An offset of 0 marks a bucket that received no keys when the file was
			    		// written.
			    		if (streamPosition == 0) { return null; }

			    		// readerをstreamPosition位置まで移動
			    		fileStream.Position = streamPosition;

			    		string readKey;
			    		while (string.IsNullOrEmpty(readKey = reader.ReadString()) == false)
			    		{
			      			if (string.Equals(readKey, key))
			      			{
			        			// The XML string stored right after a matching key is parsed and
			        			// returned.
			        			var xml = reader.ReadString();
			        			return XElement.Parse(xml);
			      			}
			    		}
			 	 	}
				}
				catch
				{
			  		return null;
				}

				return null;
			}
		}

		/// <summary>
		/// 指定するキーが存在するかチェックします。
		/// </summary>
		/// <param name="key">キー</param>
		/// <returns>存在していればtrue、そうでなければfalse</returns>
		public bool ContainsKey(string key)
		{
			try
			{
		  		using (var fileStream = new FileStream(this.path, FileMode.Open, FileAccess.Read, FileShare.Read))
		  		using (var reader = new BinaryReader(fileStream))
		  		{
		    		// Follows the same lookup as the indexer but stops at a matching key without
		    		// reading or parsing its XML.
		    		var version = reader.ReadInt32();
		    		var dictionarySize = reader.ReadInt32();
			    		var index = key.GetHashCode() % dictionarySize;
			    		if (index < 0) { index += dictionarySize; }
						else if (index >= dictionarySize) { index -= dictionarySize; }

		    		// readerをインデックス位置まで移動
		    		fileStream.Position += index * sizeof(long);

		    		var streamPosition = reader.ReadInt64();
		    		if (streamPosition == 0) { return false; }

		    		// readerをstreamPosition位置まで移動
		    		fileStream.Position = streamPosition;

		    		string readKey;
		    		while (string.IsNullOrEmpty(readKey = reader.ReadString()) == false)
		    		{
		      			if (string.Equals(readKey, key))
		      			{
		        			return true;		// 見つかったのでチェック終了
		      			}
		    		}
		 	 	}
			}
			catch
			{
		  		return false;
			}

			return false;		// ここまで来たら存在しない
		}
	}
}
