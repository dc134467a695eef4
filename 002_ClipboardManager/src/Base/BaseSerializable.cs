/*
 * Gives each manager saving to and loading from an XML file under the application path. Serialize
 * wraps what BaseSerialize writes in a root element named XmlTagName and overwrites XmlFileName.
 * DeSerialize calls InitializeBeforeDeSerialize first and then, only if the file exists, passes
 * its root to BaseDeSerialize.
 */
using System.Xml.Linq;
using System.IO;
using System.Linq;

namespace ClipboardManager.Base
{
	internal abstract class BaseSerializable : ISerializable
	{
		public abstract string XmlTagName
		{
			get;
		}

		public abstract string XmlFileName
		{
			get;
		}

		public abstract void BaseSerialize(XElement rootEl);

		public abstract void BaseDeSerialize(XElement rootEl);

		public virtual void InitializeBeforeDeSerialize()
		{
		}

		public void Serialize()
		{
			string fileName = Path.Combine(XmlData.ApplicationPath, XmlFileName);

			XDocument doc = new XDocument();

			XElement rootEl = new XElement(XmlTagName);

			BaseSerialize(rootEl);

			doc.Add(rootEl);

			doc.Save(fileName);
		}

		public void DeSerialize()
		{
			string fileName = Path.Combine(XmlData.ApplicationPath, XmlFileName);

			InitializeBeforeDeSerialize();

			if (File.Exists(fileName))
			{
				// create document to start reading from
				XDocument doc = null;
				using (var rdr = File.OpenText(fileName))
				{
					doc = XDocument.Load(rdr);
				}

				// If the file's root has a different name, First throws here, after
				// InitializeBeforeDeSerialize has already run.
				BaseDeSerialize(doc.Elements(XmlTagName).First());
			}
		}
	}
}
