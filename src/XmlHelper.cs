/*
 * Reads and edits XML files in two ways. The static methods load a file for a single XPath lookup,
 * or move a whole List<TEntity> to and from XML with XmlSerializer. An instance binds to one file
 * path, loads it into a shared document and root element, and its getters, AppendNode and
 * RemoveNode work on that root until Save writes the document back to the same path. When the file
 * is missing or unparsable the root stays null, so the readers return defaults until
 * CreateRootNode builds a fresh root.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Elvidor.Util
{
    //xml处理文件

    public class XmlHelper
    {
        private XmlDocument _xmlDoc;
        /// <summary>
        /// Null marks a missing or unloadable file; most members check it first and then do nothing
        /// or return a default.
        /// </summary>
        private XmlElement _rootElement;
        private string _filePath = string.Empty;

        /// <summary>
        /// With isRead false nothing is loaded and both fields stay null, so CreateRootNode has to
        /// run before CreateNewNode, AppendNode or Save can do anything.
        /// </summary>
        public XmlHelper(string xmlFilePath, bool isRead = true)
        {
            this._filePath = xmlFilePath;
            if (isRead)
            {
                CreateXMLElement();
            }
        }

        /// <summary>
        /// (静态)创建根节点
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <returns></returns>
        private static XmlElement CreateRootElement(string xmlFilePath)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps Load from fetching external DTDs or entities the file refers
            // to.
            doc.XmlResolver = null;
            doc.Load(xmlFilePath);
            return doc.DocumentElement;
        }

        /// <summary>
        /// 获取xml内容(静态)
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public static string GetValue(string xmlFilePath, string xPath)
        {
            // Each call reloads the whole file; a path that matches nothing makes SelectSingleNode
            // return null, and reading InnerText then throws NullReferenceException to the caller.
            XmlElement rootElement = CreateRootElement(xmlFilePath);
            return rootElement.SelectSingleNode(xPath).InnerText;
        }

        /// <summary>
        /// 获取属性值(静态)
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public static string GetAttributeValue(string xmlFilePath, string xPath, string attributeName)
        {
            XmlElement rootElement = CreateRootElement(xmlFilePath);
            return rootElement.SelectSingleNode(xPath).Attributes[attributeName].Value;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public static List<TEntity> GetObjsFromXml<TEntity>(string FilePath) where TEntity : class
        {
            List<TEntity> List_Object = new List<TEntity>();
            try
            {
                // For List<TEntity> the serializer expects a root element named ArrayOf followed
                // by the type name, such as ArrayOfItem for Item.
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<TEntity>));
                using (Stream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    List_Object = serializer.Deserialize(fs) as List<TEntity>;
                }

            }
            catch (Exception)
            {
                // Any failure, including a missing file or XML of another shape, yields null
                // rather than an empty list, so callers must test for null.
                return null;
            }
            return List_Object;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="List_Object"></param>
        /// <param name="FilePath"></param>
        public static void SerializeObjs<TEntity>(List<TEntity> List_Object,string FilePath) where TEntity : class
        {
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<TEntity>));
                // StreamWriter creates the file or overwrites it from the start, so the list
                // replaces the previous contents.
                using (TextWriter textWriter = new StreamWriter(FilePath))
                {
                    serializer.Serialize(textWriter, List_Object);
                }
            }
            catch (Exception e)
            {
                throw new TelleliaRecoverableException("Serialize to " + FilePath + " failed.", e);
            }
        }

        /// <summary>
        /// 创建根节点
        /// </summary>
        private void CreateXMLElement()
        {
            _xmlDoc = new XmlDocument();
            _xmlDoc.XmlResolver = null;
            // A missing file is not an error: the empty document has no DocumentElement, so the
            // root becomes null.
            if (File.Exists(_filePath))
            {
                try
                {
                    _xmlDoc.Load(_filePath);
                }
                catch (Exception)  //如果文件不合法则删除
                {
                    _rootElement = null;
                    try
                    {
                        // After the delete, a later CreateRootNode and Save write a new file at
                        // the same path; a failed delete is ignored and the root stays null either
                        // way.
                        File.Delete(_filePath);
                    }
                    catch (Exception)
                    { }
                    return;
                }
            }
            _rootElement = _xmlDoc.DocumentElement;

        }

        /// <summary>
        /// 获取单个节点
        /// </summary>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public XmlNode GetNode(string xPath)
        {
            XmlNode node = null;
            // With no root (a missing or broken file) nothing is read. IsEmpty is true only for a
            // self-closing root such as <root/>; a root with children or text passes.
            if (_rootElement != null && !_rootElement.IsEmpty)
            {
                try
                {
                    // The XPath is evaluated from the root, so "item/name" finds a name under a
                    // child of the root; an invalid expression throws and gives null.
                    node = _rootElement.SelectSingleNode(xPath);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>
        /// 获取方法(实例)
        /// </summary>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public string GetValue(string xPath)
        {
            // Three outcomes: an empty string when there is no usable root, null when the path
            // matches nothing or is invalid, and the node's concatenated text otherwise.
            string strVal = string.Empty;
            if (_rootElement != null && !_rootElement.IsEmpty)
            {
                try
                {
                    strVal = _rootElement.SelectSingleNode(xPath).InnerText;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return strVal;
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public string GetAttributeValue(string xPath, string attributeName)
        {
            string strVal = string.Empty;
            if (_rootElement != null && !_rootElement.IsEmpty)
            {
                try
                {
                    // Null also comes back when the node exists but lacks the attribute, because
                    // Value is then read from a null reference.
                    strVal = _rootElement.SelectSingleNode(xPath).Attributes[attributeName].Value;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return strVal;
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="xmlNode"></param>
        public void AppendNode(XmlNode xmlNode)
        {
            // Unlike the readers this checks only for a root, not IsEmpty, so children can be
            // added to a root that has none yet.
            if (_rootElement != null)
            {
                try
                {
                    // ImportNode makes a deep copy owned by this document, which lets nodes from
                    // another XmlDocument be appended; the passed node stays where it was.
                    XmlNode newNode = _xmlDoc.ImportNode(xmlNode, true);
                    _rootElement.AppendChild(newNode);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="xPath"></param>
        public void RemoveNode(string xPath)
        {
            if (_rootElement != null && !_rootElement.IsEmpty)
            {
                try
                {
                    // The path is evaluated from the document, and only a match that is a direct
                    // child of the root can be removed; any other match or no match makes
                    // RemoveChild throw, which is swallowed and leaves the document as it was.
                    XmlNode node = _xmlDoc.SelectSingleNode(xPath);
                    _rootElement.RemoveChild(node);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            if (_rootElement != null && !_rootElement.IsEmpty)
            {
                try
                {
                    // Writes to the path given to the constructor; nothing is written while the
                    // root is missing or empty.
                    _xmlDoc.Save(_filePath);
                }
                catch (Exception)  //保存不成功则删除该文件
                {
                    File.Delete(_filePath);
                }
            }
        }

        /// <summary>
        /// 获取第一个Node
        /// </summary>
        /// <returns></returns>
        public XmlNode GetFirstNode(string xPath)
        {
            XmlNode node = null;
            if (_rootElement != null && !_rootElement.IsEmpty)
            {
                try
                {
                    node = _rootElement.SelectSingleNode(xPath);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>
        /// 获取下一个Node
        /// </summary>
        /// <returns></returns>
        public XmlNode GetNextNode(XmlNode itemNode)
        {
            XmlNode node = null;
            if (_rootElement != null && !_rootElement.IsEmpty)
            {
                // Together with GetFirstNode this walks a run of siblings, ending with null after
                // the last one.
                node = itemNode.NextSibling;
            }
            return node;
        }

        /// <summary>
        /// 获取当前节点的值
        /// </summary>
        /// <param name="itemNode"></param>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public string GetElementValue(XmlNode itemNode, string xPath)
        {
            string strVal = string.Empty;
            if (_rootElement != null && !_rootElement.IsEmpty)
            {
                try
                {
                    // Here the XPath is evaluated from itemNode rather than from the root, with
                    // the same empty-or-null results as GetValue.
                    strVal = itemNode.SelectSingleNode(xPath).InnerText;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return strVal;
        }

        /// <summary>
        /// 创建根节点
        /// </summary>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public XmlElement CreateRootNode(string xPath)
        {
            // Replaces any loaded document, so everything read from the file is dropped; the
            // argument is used as an element name, not as a path.
            _xmlDoc = new XmlDocument();
            try
            {
                _rootElement = _xmlDoc.CreateElement(xPath);
                _xmlDoc.AppendChild(_rootElement);
            }
            catch (Exception)
            {
                // An invalid name, such as one containing '/', makes CreateElement throw and gives
                // null.
                return null;
            }
            return _rootElement;
        }

        /// <summary>
        /// 创建带属性的根节点
        /// </summary>
        /// <param name="xPath"></param>
        /// <param name="attribute"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public XmlElement CreateRootNode(string xPath, string attribute, string value)
        {
            _xmlDoc = new XmlDocument();
            try
            {
                _rootElement = _xmlDoc.CreateElement(xPath);
                _rootElement.SetAttribute(attribute, value);
                _xmlDoc.AppendChild(_rootElement);
            }
            catch (Exception)
            {
                return null;
            }
            return _rootElement;
        }

        /// <summary>
        /// 创建节点
        /// </summary>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public XmlElement CreateNewNode(string xPath)
        {
            // The element is created by the current document but not attached; AppendNode places
            // it under the root. With no document yet, as after constructing with isRead false,
            // the call returns null.
            XmlElement node = null;
            try
            {
                node = _xmlDoc.CreateElement(xPath);
            }
            catch (Exception)
            {
                return null;
            }
            return node;
        }

    }
}
