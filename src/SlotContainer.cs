/*
 * Reads and writes the slot collection as XML. The root element is SlotCollection, and each
 * SlotData entry is a Slot element under Slots. On Android and iPhone, Load returns a file at the
 * path whenever one exists, with no version check, and otherwise falls back to the bundled
 * XML/inventory resource. On other platforms the path names a resource under XML/. Save writes the
 * container to a file path and replaces any earlier content.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

/// <summary>
/// id and panty_id are XML attributes, and the other fields, including the equipped, available and
/// set flags, serialize as child elements.
/// </summary>
public class SlotData
{
	[XmlAttribute("id")]
	public string id;
    [XmlAttribute("panty_id")]
    public string p_id;
	
	public string name;
	public string image;
	public string effect;
	public string description;
	public bool equipped;
    public bool available;
    public bool set;
    public int cost;
}

[XmlRoot("SlotCollection")]
public class SlotContainer {
	
	[XmlArray("Slots"),XmlArrayItem("Slot")]
	public SlotData[] Slots;
	
	
	public void Save(string path)
	{
		string tempPath = path;
		XmlSerializer serializer = new XmlSerializer(typeof(SlotContainer));
		
		using(FileStream stream = new FileStream(tempPath, FileMode.Create))
		{
			serializer.Serialize(stream, this);
		}
	}
	
	public static SlotContainer Load(string path)
	{
		string tempPath = path;
		
		// Check for saved
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			// A saved file here always wins, so edits to the bundled inventory never reach devices
			// that already hold a saved file.
			if(File.Exists(tempPath)) 
			{
				XmlSerializer serializer_ = new XmlSerializer(typeof(SlotContainer));
				
				using(FileStream stream = new FileStream(tempPath, FileMode.Open))
				{
					object container = serializer_.Deserialize(stream);
					stream.Close();
					
					return container as SlotContainer;
				}
			}
			
			XmlSerializer default_serializer = new XmlSerializer(typeof(SlotContainer));
			
			TextAsset text = Resources.Load("XML/inventory",typeof(TextAsset)) as TextAsset;
			
			MemoryStream stream_ = new MemoryStream(text.bytes);
			
			object container_ = default_serializer.Deserialize(stream_);
			stream_.Close();
			
			return container_ as SlotContainer;
		}
		
		XmlSerializer serializer__ = new XmlSerializer(typeof(SlotContainer));
		
		TextAsset text_ = Resources.Load("XML/"+path,typeof(TextAsset)) as TextAsset;
		
		MemoryStream stream__ = new MemoryStream(text_.bytes);
		
		object container__ = serializer__.Deserialize(stream__);
		stream__.Close();
		
		return container__ as SlotContainer;
	}
	
	public static SlotContainer LoadFromText(string text)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(SlotContainer));
		return serializer.Deserialize(new StringReader(text)) as SlotContainer;
	}
}
