/*
 * Collects key and XML pairs in memory and writes them as a binary hash file. Save first builds a
 * bucket table sized by getHashSize. It then writes the version and table size, reserves one long
 * per bucket, and appends each non-empty bucket's key and value strings followed by an empty
 * string. Each bucket's start offset is written back into its table slot, and empty buckets get 0.
 * If writing throws, the partial file is deleted and the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	/// <summary>
	/// XML辞書ファイルライタークラス
	/// </summary>
	internal class XmlDictionaryFileWriter
	{
		#region メンバ変数

		/// <summary>
		/// XML情報
		/// </summary>
		private LinkedList<KeyValuePair<string, string>> xmlList;

		/// <summary>
		/// ファイルバージョン
		/// </summary>
		private int fileVersion = 100;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// 初期化
		/// </summary>
		public XmlDictionaryFileWriter()
		{
			this.xmlList = new LinkedList<KeyValuePair<string, string>>();
		}

		#endregion

		#region publicメソッド

		/// <summary>
		/// XML情報を追加する
		/// </summary>
		/// <param name="key">Key値</param>
		/// <param name="value">Value値</param>
		public void Add(string key, XElement value)
		{
			// The element is stored as its serialized string, so later changes to value do not
			// reach the file.
			this.xmlList.AddLast(new KeyValuePair<string, string>(key, value.ToString()));
		}

		/// <summary>
		/// XML情報をファイルに保存する
		/// </summary>
		/// <param name="path">保存先パス</param>
		public void Save(string path)
		{
			var directoryPath = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directoryPath) && Directory.Exists(directoryPath) == false) { Directory.CreateDirectory(directoryPath); }

			// ここではディレクトリを先に作るだけ
			// ファイル自体は後で作る
			using (var fileStream = new FileStream(path, FileMode.Create))
			using (var writer = new BinaryWriter(fileStream))
			{
				var dictionary = this.createDictionary();
				try
				{
					writer.Write(this.fileVersion);
					writer.Write(dictionary.Length);
					var tableStartPosition = fileStream.Position;

					// ディクショナリサイズ分のデータ域(pos)を確保する
					fileStream.Position = tableStartPosition + dictionary.Length * sizeof(long);
					// Moving Position past the end does not grow the file by itself. Writing this
					// one byte makes the file extend beyond the reserved table, so the first seek
					// to the end lands after the table.
					writer.Write(String.Empty);		// 先頭データ格納

					for (var i = 0; i < dictionary.Length; i++)
					{
						var bucket = dictionary[i];
						if (bucket == null)
						{
							fileStream.Position = tableStartPosition + i * sizeof(long);	// テーブルのpos部にアクセス
							writer.Write(0L);					// 該当するデータが無い場所は0で埋める
						}
						else
						{
							fileStream.Seek(0, SeekOrigin.End);
							var dataStartPosition = fileStream.Position;

							foreach (var item in bucket)
							{
								writer.Write(item.Key);
								writer.Write(item.Value);
							}

							writer.Write(String.Empty);		// データ終了を明示するために空の文字列を入れる

							fileStream.Position = tableStartPosition + i * sizeof(long);	// テーブルのpos部にアクセス
							writer.Write(dataStartPosition);
						}
					}
				}
				catch
				{
					writer.Dispose();
					fileStream.Dispose();

					File.Delete(path);
					throw;
				}
			}
		}

		#endregion

		#region privateメソッド

		private LinkedList<KeyValuePair<string, string>>[] createDictionary()
		{
			var hashSize = this.getHashSize(this.xmlList.Count);
			var table = new LinkedList<KeyValuePair<string, string>>[hashSize];

			try
			{
		  		foreach (var item in this.xmlList)
		  		{
		    		// Buckets use the same folding as the reader. Because C# remainder keeps the
		    		// hash's sign, a negative index is shifted up by hashSize.
		    		var index = item.Key.GetHashCode() % hashSize;
		    		if (index < 0) { index += hashSize; }
					else if (index >= hashSize) { index -= hashSize; }

		    		if (table[index] == null)
		    		{
		      			table[index] = new LinkedList<KeyValuePair<string, string>>();
		    		}

		    		table[index].AddLast(item);
		  		}
			}
			catch (Exception ex)
			{
		  		MessageBox.Show(ex.ToString());
			}

			return table;
		}

		private int getHashSize(int maxItemCount)
		{
			// Max(17, maxItemCount * 1.2)以上で最小の素数
			var v = Math.Max(maxItemCount * 6 / 5, 17);

			var d = 3;  // 奇数 3, 5, 7, 9, ...
			if ((v % 2) == 0) { v++; }
			d = 3;  // 奇数 3, 5, 7, 9, ...
			while ((d * d) <= v)
			{
		  		if ((v % d) == 0)
		  		{
		      		// d が v の約数だったら v を+2して割った余りを再チェック
		    		v += 2;
		    		d = 3;
		  		}
		  		else
		  		{
		    		// 割り切れなければ d を+2して再チェック
		    		d += 2;
		  		}
			}

			return v;
		}

		#endregion
	}
}
