/*
 * Loads a customization XML document and turns it into a tree of typed items. The document comes
 * either from a file read through the OEM public access API or from a caller's stream. Init reads
 * the whole file into memory and hands it to Parse, which records the root's name and version
 * attributes and then walks its children recursively through ParseComposition. Each composition,
 * int, uint or string element becomes a CustItem subclass, and other elements are ignored. The
 * tree is kept in m_rootComp and handed out by GetRootComposition, which returns null before any
 * Init call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using BRARIBEX.Shell.OEMPublicAccess;

namespace BRARIBEX.Customization
{
    /// <summary>
    /// Tag that tells which CustItem subclass an item is; each subclass sets it in its constructor,
    /// so callers can switch on it before casting.
    /// </summary>
    public enum CustItemType
    {
        COMPOSITION = 0,
        INT,
        UINT,
        STRING
    }

    /// <summary>
    /// Base for every parsed node; Name stays null when the element has no name attribute.
    /// </summary>
    public abstract class CustItem
    {
        public string Name { get; set; }
        public CustItemType Type { get; set; }
    }

    public class CustItemInt : CustItem
    {
        public CustItemInt()
        {
	        this.Type = CustItemType.INT;
        }

        /// <summary>
        /// Stays 0 when the element has no value attribute.
        /// </summary>
        public int Value { get; set; }
    }

    public class CustItemUint : CustItem
    {
        public CustItemUint()
        {
	        this.Type = CustItemType.UINT;
        }

        /// <summary>
        /// Stays 0 when the element has no value attribute.
        /// </summary>
        public uint Value { get; set; }
    }

    public class CustItemString : CustItem
    {
        public CustItemString()
        {
	        this.Type = CustItemType.STRING;
        }

        /// <summary>
        /// Stays null when the element has no value attribute.
        /// </summary>
        public string Value { get; set; }
    }

    public class CustItemComposition : CustItem
    {
        public CustItemComposition()
        {
	        this.Type = CustItemType.COMPOSITION;
        }

        /// <summary>
        /// Child items in document order; the parser assigns a List before adding, so a composition
        /// created elsewhere has null here until it is set.
        /// </summary>
        public ICollection<CustItem> CustItems;
    }

    public enum CustResult
    {
        SUCCESS = 0,
        ERROR_INVALID_PARAM,
        ERROR_UNSUPPORT,
        ERROR_NOT_FOUND,
        ERROR_UNKNOWN
    }

    public class BRARIBEXCustomization
    {
        // Xml tag name
        private const string TOKEN_NAME = "name";
        private const string TOKEN_VALUE = "value";
        private const string TOKEN_VERSION = "version";
        private const string TOKEN_CUSTOMIZATION = "customization";
        private const string TOKEN_COMPOSITION = "composition";
        private const string TOKEN_STRING = "string";
        private const string TOKEN_INT = "int";
        private const string TOKEN_UINT = "uint";

        // Win32 file access flags
        private const uint GENERIC_READ = 0x80000000u;
        private const uint FILE_SHARE_READ = 1u;
        private const uint OPEN_EXISTING = 3u;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80u;

        /// <summary>
        /// Root of the parsed tree; each Parse replaces it with a new composition, so a second Init
        /// discards the earlier tree.
        /// </summary>
        private CustItemComposition m_rootComp;

        public string AppName { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }

        /// <summary>
        ///		Constructor.
        /// </summary>
        /// <param name="strAppName">The app name</param>
        public BRARIBEXCustomization(string strAppName)
        {
	        this.AppName = strAppName;
        }

        /// <summary>
        ///		Initialize the BRARIBEXCustomization, it will read the file and parse it.
        /// </summary>
        /// <param name="filePathInOemPublic">The relative path in the HTCOEMPublicAccess </param>
        /// <returns>SUCCESS - Success</returns>
        /// <returns>ERROR_UNSUPPORT - The API doesn't available</returns>
        /// <returns>ERROR_UNKNOWN - Unknown</returns>
        public CustResult Init(string filePathInOemPublic)
        {
	        // Each failing step releases what it opened before returning ERROR_UNKNOWN. An
	        // exception anywhere, including while constructing or initialising the access object,
	        // ends in ERROR_UNSUPPORT instead.
	        try
	        {
		        HTCOEMPublicAccess oemAccess = new HTCOEMPublicAccess(this.AppName);
		        oemAccess.Init();

		        uint result = 0;
		        uint fileSize = 0;
		        uint fileHandle = 0;

		        // Get the file in BRARIBEX OEMPublic.
		        // Get the file size.
		        result = oemAccess.GetFileSize(filePathInOemPublic, ref fileSize);
		        // The size comes first because the read buffer is allocated at exactly that
		        // length.
		        if (HTCOEMPublicAccess.NO_ERROR != result)
		        {
			        LogUtil.Error("GetFileSize failed - {0}", result);
			        oemAccess.Deinit();
			        return CustResult.ERROR_UNKNOWN;
		        }

		        // Open the file.
		        result = oemAccess.W32CreateFile(filePathInOemPublic, GENERIC_READ, FILE_SHARE_READ,
												 OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, out fileHandle);
		        // ERROR_ALREADY_EXISTS is accepted along with NO_ERROR, and the handle is used in
		        // both cases.
		        if (HTCOEMPublicAccess.NO_ERROR != result && HTCOEMPublicAccess.ERROR_ALREADY_EXISTS != result)
		        {
			        LogUtil.Error("W32CreateFile failed - {0}", result);
			        oemAccess.Deinit();
			        return CustResult.ERROR_UNKNOWN;
		        }

		        // Read the file.
		        byte[] buffer = new byte[fileSize];
		        uint bytesRead = 0;
		        // One call reads the whole file; for a zero-length file the buffer is empty, and
		        // Parse then fails on the empty XML and returns ERROR_UNKNOWN.
		        result = oemAccess.W32ReadFile(fileHandle, buffer, (uint)buffer.Length, ref bytesRead);
		        if (HTCOEMPublicAccess.NO_ERROR != result)
		        {
			        LogUtil.Error("W32ReadFile failed - {0}", result);
			        oemAccess.W32CloseHandle(fileHandle);
			        oemAccess.Deinit();
			        return CustResult.ERROR_UNKNOWN;
		        }

		        // Close the file.
		        oemAccess.W32CloseHandle(fileHandle);
		        // Handle and access object are released before parsing, since the data now lives
		        // in the buffer.
		        oemAccess.Deinit();

		        // Parse the file.
		        Stream fileStream = new MemoryStream(buffer);
		        // Parse's result is returned as is; Parse catches its own exceptions, so they
		        // never reach the catch below.
		        return Parse(fileStream);
	        }
	        catch (Exception ex)
	        {
		        LogUtil.Error("Exception occur! {0}, {1}", ex.Message, ex.StackTrace);
	        }

            return CustResult.ERROR_UNSUPPORT;
        }

        /// <summary>
        ///		Initialize the BRARIBEXCustomization by a stream, it will parse it.
        /// </summary>
        /// <param name="fileStream">The file stream</param>
        /// <returns>SUCCESS - Success</returns>
        /// <returns>ERROR_INVALID_PARAM - The stream is null</returns>
        /// <returns>ERROR_UNKNOWN - Unknown</returns>
        public CustResult Init(Stream fileStream)
        {
	        // The caller keeps ownership of the stream; nothing here closes it.
	        return Parse(fileStream);
        }

        /// <summary>
        ///		Get the root composition.
        /// </summary>
        /// <returns>The root composition of the XML file </returns>
        public CustItemComposition GetRootComposition()
        {
	        return m_rootComp;
        }

        /// <summary>
        ///		Parse the file stream.
        /// </summary>
        /// <param name="stream">The file stream</param>
        /// <returns>SUCCESS - Success</returns>
        /// <returns>ERROR_INVALID_PARAM - The stream is null</returns>
        /// <returns>ERROR_UNKNOWN - Unknown</returns>
        private CustResult Parse(Stream stream)
        {
	        // A null stream is rejected before any parsing, and the previous tree is left in
	        // place.
	        if (null == stream)
            {
                return CustResult.ERROR_INVALID_PARAM;
            }

	        try
	        {
		        // Load Xml File
		        XDocument compDocument = XDocument.Load(new StreamReader(stream));

		        // The root element must be named customization. Name and version are optional, and
		        // each keeps its earlier value when its attribute is absent.
		        XElement elemRoot = compDocument.Element(TOKEN_CUSTOMIZATION);
		        if (null != elemRoot)
		        {
			        XAttribute elemAttribute = elemRoot.Attribute(TOKEN_NAME);
			        if (null != elemAttribute)
			        {
                        Name = elemAttribute.Value;
			        }
			
			        elemAttribute = elemRoot.Attribute(TOKEN_VERSION);
			        if (null != elemAttribute)
			        {
				        Version = elemAttribute.Value;
			        }
		        }

		        // A fresh root with an empty list is built for every parse. Its own Name stays
		        // unset, because the document's name goes to the Name property instead.
		        m_rootComp = new CustItemComposition();
		        m_rootComp.CustItems = new List<CustItem>();
		        // Any exception from loading the XML or from this walk is logged and becomes
		        // ERROR_UNKNOWN.
		        ParseComposition(elemRoot, m_rootComp);

		        return CustResult.SUCCESS;
	        }
	        catch (Exception ex)
	        {
		        LogUtil.Error("Exception occur! {0}, {1}", ex.Message, ex.StackTrace);
	        }

            return CustResult.ERROR_UNKNOWN;
        }

        /// <summary>
        ///		Parse a composition.
        /// </summary>
        /// <param name="elemComp">The element of the composition</param>
        /// <param name="itemComp">The CustItemComposition</param>
        /// <returns>SUCCESS - Success</returns>
        private CustResult ParseComposition(XElement elemComp, CustItemComposition itemComp)
        {
            // Only direct children are visited here; nesting is handled by recursing on
            // composition elements. Matching uses LocalName, so a namespace on a child element
            // does not stop it from being recognised.
            IEnumerable<XElement> elements = elemComp.Elements();
            foreach (XElement element in elements)
	        {
		        switch (element.Name.LocalName)
		        {
			        case TOKEN_COMPOSITION:
				        try
				        {
					        CustItemComposition newComposition = new CustItemComposition();
					        newComposition.CustItems = new List<CustItem>();

					        XAttribute elemAttribute = element.Attribute(TOKEN_NAME);
					        if (null != elemAttribute)
					        {
						        newComposition.Name = elemAttribute.Value;
					        }

					        // The child is attached before its contents are parsed, so it appears
					        // in the tree in document order ahead of its own children being
					        // filled.
					        itemComp.CustItems.Add(newComposition);
					        ParseComposition(element, newComposition);
				        }
				        catch (Exception ex)
				        {
					        LogUtil.Error("Exception occur! {0}, {1}", ex.Message, ex.StackTrace);
				        }
				        break;

			        case TOKEN_INT:
				        try
				        {
					        CustItemInt itemInt = new CustItemInt();
					        XAttribute elemAttribute = element.Attribute(TOKEN_NAME);
					        if (null != elemAttribute)
					        {
						        itemInt.Name = elemAttribute.Value;
					        }

					        elemAttribute = element.Attribute(TOKEN_VALUE);
					        if (null != elemAttribute)
					        {
						        // Convert.ToInt32 throws on text such as "abc" or "3000000000".
						        // The catch then logs the error and leaves this item out, and the
						        // siblings after it are still parsed.
						        itemInt.Value = Convert.ToInt32(elemAttribute.Value);
					        }

					        itemComp.CustItems.Add(itemInt);
				        }
				        catch (Exception ex)
				        {
					        LogUtil.Error("Exception occur! {0}, {1}", ex.Message, ex.StackTrace);
				        }
				        break;

			        case TOKEN_UINT:
				        try
				        {
					        CustItemUint itemUint = new CustItemUint();
					        XAttribute elemAttribute = element.Attribute(TOKEN_NAME);
					        if (null != elemAttribute)
					        {
						        itemUint.Name = elemAttribute.Value;
					        }

					        elemAttribute = element.Attribute(TOKEN_VALUE);
					        if (null != elemAttribute)
					        {
						        // A value of "42" gives 42, while "-1" overflows; a failed
						        // conversion drops only this item.
						        itemUint.Value = Convert.ToUInt32(elemAttribute.Value);
					        }

					        itemComp.CustItems.Add(itemUint);
				        }
				        catch (Exception ex)
				        {
					        LogUtil.Error("Exception occur! {0}, {1}", ex.Message, ex.StackTrace);
				        }
				        break;

			        case TOKEN_STRING:
				        try
				        {
					        CustItemString itemString = new CustItemString();
					        XAttribute elemAttribute = element.Attribute(TOKEN_NAME);
					        if (null != elemAttribute)
					        {
						        itemString.Name = elemAttribute.Value;
					        }

					        elemAttribute = element.Attribute(TOKEN_VALUE);
					        if (null != elemAttribute)
					        {
						        // String values are stored verbatim, with no trimming or
						        // conversion.
						        itemString.Value = elemAttribute.Value;
					        }

					        itemComp.CustItems.Add(itemString);
				        }
				        catch (Exception ex)
				        {
					        LogUtil.Error("Exception occur! {0}, {1}", ex.Message, ex.StackTrace);
				        }
				        break;

			        // Elements with any other tag are skipped together with everything nested
			        // inside them.
			        default:
                        break;
		        }
	        }

            // The result is SUCCESS whatever happened to individual items; their failures are only
            // logged.
            return CustResult.SUCCESS;
        }

        /// <summary>
        ///		Get the Product ID.
        /// </summary>
        /// <returns>The Product ID</returns>
        private string GetProductID()
        {
	        // Loads the manifest from a relative path, takes the single App element's ProductID
	        // and strips the surrounding braces, so "{1234}" becomes "1234". With no App element
	        // the result is empty, and more than one App element makes SingleOrDefault throw.
	        string productID = string.Empty;
	        XElement root = XElement.Load("WMAppManifest.xml");
	        XElement findApp = root.Descendants("App").SingleOrDefault();
	        if (null != findApp)
	        {
		        productID = findApp.Attribute("ProductID").Value;
		        productID = productID.TrimStart('{');
		        productID = productID.TrimEnd('}');
	        }

	        return productID;
        }

        /// <summary>
        ///		Get the Isolated Path
        /// </summary>
        /// <returns>The Isolated Path</returns>
        private string GetIsolatedPath()
        {
	        // The product ID is spliced between fixed folders; for ID "1234" this yields
	        // \Applications\Data\1234\Data\IsolatedStore\.
	        return "\\Applications\\Data\\" + GetProductID() + "\\Data\\IsolatedStore\\";
        }
    }
}
