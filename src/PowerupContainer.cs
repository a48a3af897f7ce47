/*
 * Reads and writes a versioned collection of powerup definitions as XML. The root element is
 * PowerupCollection, and each PowerupData entry is a Powerup element under Powerups. Save writes
 * the container to a file path, and Load picks its source by platform. On Android and iPhone, Load
 * prefers a file at the path unless the bundled XML/powerups copy has a higher Version. On other
 * platforms the path names a bundled resource.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class PowerupData
{
	[XmlAttribute("id")]
	public string id;
	[XmlAttribute("index")]
	public int index;
	
	public string name;
	public int basePowerIndex;
	public float duration;
	public float cooldown;	
	public int numFloors;
}

[XmlRoot("PowerupCollection")]
public class PowerupContainer{

    /// <summary>
    /// Load compares this value against the saved copy's value, so raising it in the bundled XML
    /// makes devices drop what they saved.
    /// </summary>
    public int Version;

	[XmlArray("Powerups"),XmlArrayItem("Powerup")]
	public PowerupData[] Powerups;
	

	/// <summary>
	/// FileMode.Create truncates any existing file, so the serialized container fully replaces the
	/// previous contents.
	/// </summary>
	public void Save(string path)
	{
		string tempPath = path;
		XmlSerializer serializer = new XmlSerializer(typeof(PowerupContainer));

		using(FileStream stream = new FileStream(tempPath, FileMode.Create))
		{
			serializer.Serialize(stream, this);
		}
	}

	public static PowerupContainer Load(string path)
	{
		string tempPath = path;

		// Check for saved
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			// When a saved file exists, Load deserializes both it and the bundled resource so it
			// can compare their Version fields.
			if(File.Exists(tempPath)) 
			{
                XmlSerializer serializer_ = new XmlSerializer(typeof(PowerupContainer));
                XmlSerializer serializer = new XmlSerializer(typeof(PowerupContainer));

                using(FileStream stream = new FileStream(tempPath, FileMode.Open))
                {
                    object container = serializer_.Deserialize(stream);
                    stream.Close();

                    PowerupContainer saved = container as PowerupContainer;

                    TextAsset _text = Resources.Load("XML/powerups",typeof(TextAsset)) as TextAsset;

                    MemoryStream _stream = new MemoryStream(_text.bytes);

                    object _container = serializer.Deserialize(_stream);
                    _stream.Close();

                    PowerupContainer latest = _container as PowerupContainer;

                    // The bundled copy wins only if its Version is strictly greater: bundled 3
                    // over saved 2 returns the bundled copy, while equal versions such as 2 and 2
                    // keep the saved copy.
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

            XmlSerializer default_serializer = new XmlSerializer(typeof(PowerupContainer));

            TextAsset text = Resources.Load("XML/powerups",typeof(TextAsset)) as TextAsset;

            MemoryStream stream_ = new MemoryStream(text.bytes);

            object container_ = default_serializer.Deserialize(stream_);
            stream_.Close();

            return container_ as PowerupContainer;
		}

        // Non-mobile platforms skip the file system entirely, so a path of "powerups" loads the
        // resource at XML/powerups.
        XmlSerializer serializer__ = new XmlSerializer(typeof(PowerupContainer));

        TextAsset text_ = Resources.Load("XML/"+path,typeof(TextAsset)) as TextAsset;
        
        MemoryStream stream__ = new MemoryStream(text_.bytes);
        
        object container__ = serializer__.Deserialize(stream__);
        stream__.Close();
        
        return container__ as PowerupContainer;
	}

	public static PowerupContainer LoadFromText(string text)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(PowerupContainer));
		return serializer.Deserialize(new StringReader(text)) as PowerupContainer;
	}
}
