using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.Common.Package
{
    /// <summary>
    /// インストールパッケージ情報 (inst_package.xml) を読み、パッケージの利用可否を判定する。
    /// <code>
    /// &lt;packages NetworkMode="0"&gt;
    ///   &lt;package Id="P001" GroupId="1" print="true" asoldprint="false" ExpirationDate="2030-03-31" Subject="JMATH"/&gt;
    /// &lt;/packages&gt;
    /// </code>
    /// パッケージが利用できるのは、Id があり、実行種別 (exeType) と同名の属性が "true" で、
    /// 有効期限 ExpirationDate (yyyy-MM-dd、その日まで有効) がないか過ぎていないときだけ。
    /// 読めない有効期限は期限切れとし、ファイルがない・読めないときは何も利用できない。
    /// </summary>
    public class InstPackage
    {
        private const string expirationDateAttributeName = "ExpirationDate";
        private readonly string instPackageXmlPath;
        private readonly XElement root;
        private readonly IEnumerable<XElement> exePackages;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="instPackageXmlPath">inst_package.xml のパス</param>
        /// <param name="exeType">実行種別 (package の属性名。例: print)</param>
        /// <param name="dbGroupDictionary">理科のDBごとのcodeグループ。
        /// 利用可否は inst_package.xml に記載されたパッケージだけで決めるため、判定には使わない。</param>
        public InstPackage(string instPackageXmlPath, string exeType, DBGroupDictionary dbGroupDictionary)
        {
            this.instPackageXmlPath = instPackageXmlPath;
            this.root = PrintCreator.Search.GlobalMethod.GetDocument(instPackageXmlPath)?.Root;
            this.exePackages = (this.root == null) ? Enumerable.Empty<XElement>() :
                this.root.Elements("package").Where(package => string.Equals((string)package.Attribute(exeType), "true"));
        }

        /// <summary>
        /// 利用できるパッケージ
        /// </summary>
        private IEnumerable<XElement> availablePackages
        {
            get { return this.exePackages.Where(package => !string.IsNullOrEmpty((string)package.Attribute("Id")) && !isExpired(package)); }
        }

        /// <summary>
        /// パッケージが利用できるか (ライセンス時間を超えていないか) 判定する
        /// </summary>
        /// <param name="packageId">パッケージID</param>
        /// <returns>利用できる:true 利用できない:false</returns>
        public bool IsAvailable(string packageId)
        {
            return this.availablePackages.Any(package => string.Equals((string)package.Attribute("Id"), packageId));
        }

        /// <summary>
        /// 有効期限のあるパッケージがあるか
        /// </summary>
        public bool ExistsExpirationDate()
        {
            return this.exePackages.Any(package => package.Attribute(expirationDateAttributeName) != null);
        }

        /// <summary>
        /// 利用できるパッケージがあるか
        /// </summary>
        public bool ExistsAvailablePackage()
        {
            return this.availablePackages.Any();
        }

        /// <summary>
        /// inst_package.xml がネットワークドライブ (UNCパスを含む) にあるか
        /// </summary>
        public bool IsExecutingFromNetwork()
        {
            string pathRoot = Path.GetPathRoot(Path.GetFullPath(this.instPackageXmlPath));
            return pathRoot.StartsWith(@"\\") || new DriveInfo(pathRoot).DriveType == DriveType.Network;
        }

        /// <summary>
        /// ネットワークで動作しているとき、ルートの NetworkMode 属性の値 (ローカルトレースファイルの有無) を返す。
        /// ネットワークでないとき、または属性がないときは 0。
        /// </summary>
        public int GetExecutingModeFromNetwork()
        {
            if (this.root == null || !this.IsExecutingFromNetwork())
            {
                return 0;
            }

            return (int?)this.root.Attribute("NetworkMode") ?? 0;
        }

        /// <summary>
        /// 利用できるパッケージが全て中学数学 (Subject="JMATH") か
        /// </summary>
        public bool IsOnlyJMath()
        {
            return this.ExistsAvailablePackage() &&
                this.availablePackages.All(package => string.Equals((string)package.Attribute("Subject"), "JMATH"));
        }

        /// <summary>
        /// 有効期限を過ぎているか (読めない有効期限は過ぎているものとする)
        /// </summary>
        private static bool isExpired(XElement package)
        {
            var attribute = package.Attribute(expirationDateAttributeName);
            if (attribute == null)
            {
                return false;
            }

            DateTime expirationDate;
            if (!DateTime.TryParseExact(attribute.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expirationDate))
            {
                return true;
            }

            return DateTime.Today > expirationDate;
        }
    }
}
