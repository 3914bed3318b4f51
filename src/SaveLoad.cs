using System.Xml;

// то, что сохраняет и загружает себя в xml (вид машины)
public interface SaveLoad
{
	void SaveLoad(XmlElement el, bool isSave);
}
