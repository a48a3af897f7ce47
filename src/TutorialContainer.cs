/*
 * Reads and writes versioned tutorial entries as XML. The root element is TutorialCollection, and
 * each TutorialData entry is a Tutorial element under Tutorials. On Android and iPhone, Load
 * prefers a saved file at the path but returns the bundled XML/tutorial resource when its Version
 * is higher or when no file exists. On other platforms the path names a resource under XML/. Save
 * writes the container back to a file path, and LoadFromText parses an XML string.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

/// <summary>
/// Each entry carries text fields plus red, green and blue floats that serialize as child elements;
/// only id is an XML attribute.
/// </summary>
public class TutorialData
{
	[XmlAttribute("id")]
	public string id;
	
	public string header;
	public string title;
	public string description;
	public float red;
	public float green;
	public float blue;
}

[XmlRoot("TutorialCollection")]
public class TutorialContainer {

    public int Version;

	[XmlArray("Tutorials"),XmlArrayItem("Tutorial")]
	public TutorialData[] Tutorials;
	

	public void Save(string path)
	{
		string tempPath = path;
		XmlSerializer serializer = new XmlSerializer(typeof(TutorialContainer));
		
		using(FileStream stream = new FileStream(tempPath, FileMode.Create))
		{
			serializer.Serialize(stream, this);
		}
	}
	
	public static TutorialContainer Load(string path)
	{
		string tempPath = path;
		
		// Check for saved
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			if(File.Exists(tempPath)) 
			{
                XmlSerializer serializer_ = new XmlSerializer(typeof(TutorialContainer));
                XmlSerializer serializer = new XmlSerializer(typeof(TutorialContainer));

                using(FileStream stream = new FileStream(tempPath, FileMode.Open))
                {
                    object container = serializer_.Deserialize(stream);
                    stream.Close();

                    TutorialContainer saved = container as TutorialContainer;

                    TextAsset _text = Resources.Load("XML/tutorial",typeof(TextAsset)) as TextAsset;

                    MemoryStream _stream = new MemoryStream(_text.bytes);

                    object _container = serializer.Deserialize(_stream);
                    _stream.Close();

                    TutorialContainer latest = _container as TutorialContainer;

                    // A saved file survives only while its Version is at least the bundled one:
                    // bundled 5 against saved 4 returns the bundled entries.
                    if (latest.Version > saved.Version)
                    {
                        return latest;
                    }
                    else
                    {
                        return saved;
                    }
                }
			}
			
			XmlSerializer default_serializer = new XmlSerializer(typeof(TutorialContainer));
			
			TextAsset text = Resources.Load("XML/tutorial",typeof(TextAsset)) as TextAsset;
			
			MemoryStream stream_ = new MemoryStream(text.bytes);
			
			object container_ = default_serializer.Deserialize(stream_);
			stream_.Close();
			
			return container_ as TutorialContainer;
		}

        XmlSerializer serializer__ = new XmlSerializer(typeof(TutorialContainer));
        
        // Here path is a resource name rather than a file, so "tutorial" resolves to XML/tutorial.
        TextAsset text_ = Resources.Load("XML/"+path,typeof(TextAsset)) as TextAsset;
        
        MemoryStream stream__ = new MemoryStream(text_.bytes);
        
        object container__ = serializer__.Deserialize(stream__);
        stream__.Close();
        
        return container__ as TutorialContainer;
	}
	
	/// <summary>
	/// Parses the string through a StringReader; a root element other than TutorialCollection makes
	/// XmlSerializer throw rather than return null.
	/// </summary>
	public static TutorialContainer LoadFromText(string text)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(TutorialContainer));
		return serializer.Deserialize(new StringReader(text)) as TutorialContainer;
	}
}
