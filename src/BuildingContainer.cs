/*
 * Maps the building catalogue XML onto plain classes: a BuildingCollection root with a Version
 * number and Building entries, each holding floors, residents, an environment object and a
 * resident timer. XmlSerializer moves this data to and from a file or the bundled Resources. Save
 * writes the whole tree to a file. Load chooses between a saved file and the bundled XML/buildings
 * asset on Android and iOS, and elsewhere reads a bundled asset named by path. LoadFromText parses
 * an XML string.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[ XmlRoot ( "BuildingCollection" ) ]
public class BuildingContainer 
{
	/// <summary>
	/// Load compares this number across the saved and bundled copies, and the higher one decides
	/// which copy wins.
	/// </summary>
	public int Version;

	[XmlArray ( "Buildings" )]
	[ XmlArrayItem ( "Building" ) ]
	
	public BuildingData [] Buildings;
	
	/// <summary>
	/// FileMode.Create creates the file or truncates an existing one, so every call replaces the
	/// whole file with this container's current contents.
	/// </summary>
	public void Save ( string path )
	{
		string fullPath = path;

		XmlSerializer serializer = new XmlSerializer ( typeof(BuildingContainer) );

		FileStream stream 	= new FileStream( fullPath , FileMode.Create );
		using( stream )
		{
			serializer.Serialize ( stream , this );
		}
		stream.Close ();
	}
	
	/// <summary>
	/// On Android and iOS path is a file path; on other platforms it is a resource name looked up
	/// under XML/ in Resources. A missing resource leaves ResultData null and the .bytes read
	/// throws, and malformed XML makes Deserialize throw InvalidOperationException.
	/// </summary>
	public static BuildingContainer Load ( string path )
	{
		string fullPath = path;
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			if(File.Exists(fullPath))
			{

				XmlSerializer serializer = new XmlSerializer(typeof(BuildingContainer));
				XmlSerializer serializerResource = new XmlSerializer(typeof(BuildingContainer));				
				FileStream fsCurrentVersioning 	= new FileStream ( fullPath , FileMode.Open );
				BuildingContainer _currentVersion;
				BuildingContainer _newVersion;
				
				using( fsCurrentVersioning )
				{
					////CHECK VERSIONING
					//Get Current Version
					object _CurrentVersion = serializer.Deserialize(fsCurrentVersioning);
					fsCurrentVersioning.Close();
					_currentVersion  = _CurrentVersion as BuildingContainer;
					
					//Get new Version
					TextAsset 	ResultData	= Resources.Load( "XML/buildings" , typeof(TextAsset ) ) as TextAsset ;
					var strReader = new MemoryStream(ResultData.bytes);
					
					object _NewVersion = serializerResource.Deserialize(strReader);
					strReader.Close();
					_newVersion = _NewVersion as BuildingContainer ;
					
					
					
					//compare and Return
					if(_newVersion.Version > _currentVersion.Version)
					{	
						return _newVersion;
					}else
					{
						return _currentVersion;
					}
				}
				
			}else //File Does Not Exist
			{
				// With no saved file yet, the bundled asset is the only source.
				XmlSerializer serializerResource = new XmlSerializer(typeof(BuildingContainer));				
				TextAsset 	ResultData	= Resources.Load( "XML/buildings" , typeof(TextAsset ) ) as TextAsset ;
				var strReader = new MemoryStream(ResultData.bytes);
				
				object _NewVersion = serializerResource.Deserialize(strReader);
				
				strReader.Close();
				return _NewVersion as BuildingContainer ;
				
			}
		}else //For the Console
		{
			XmlSerializer serializerResource = new XmlSerializer(typeof(BuildingContainer));			
			TextAsset 	ResultData	= Resources.Load( "XML/" + path , typeof(TextAsset ) ) as TextAsset ;
			var strReader = new MemoryStream(ResultData.bytes);
			
			object _NewVersion = serializerResource.Deserialize(strReader);
			
			strReader.Close();
			return _NewVersion as BuildingContainer ;
			
		}
	}

	public static BuildingContainer LoadFromText ( string text )
	{
		XmlSerializer 	serializer 			= new XmlSerializer(typeof(BuildingContainer));
		return serializer.Deserialize (new StringReader(text)) as BuildingContainer ;
	}
	
	/// <summary>
	/// In each Building element id is an attribute, the other fields are child elements named after
	/// the fields, and floors sits inside a Floors wrapper of Floor items.
	/// </summary>
	public class BuildingData
	{
		[XmlAttribute ( "id" )] 
		public string id;

		public string name;
		public int cost;
		public string desc;
		public int maxSpriteCount;

		[XmlArrayItem ( "Floor" )]
		[XmlArray ( "Floors" )]
		public FloorData [] floors;
	}

	[XmlType ( TypeName = "Floors" )]
	public class FloorData
	{
		public int 				level;
		public float 			speed;

		[XmlArrayItem ( "resident" )]
		[XmlArray ( "Residents" )]
		public ResidentData [] 			residents;

		[XmlElement("EnvObject")]
		public EnvObjectData					envObject;

		[XmlElement("ResidentTimer")]
		public ResTimer 		resTimer;
		public bool 			isMax;

	}

	[XmlType ( TypeName = "Residents" )]
	public class ResidentData
	{
		[XmlAttribute ( "id" )]
		public int id;
	}

	[XmlType ( TypeName = "EnvObject" )]
	public class EnvObjectData
	{
		[XmlAttribute ( "id" )]
		public string id;

		[XmlAttribute ( "count" )]
		public int count;

		[XmlAttribute ( "start" )]
		public float startTimer;

		[XmlAttribute ( "minTimer" )]
		public float minTimer;

		[XmlAttribute ( "maxTimer" )]
		public float maxTimer;

	}

	[XmlType ( TypeName = "ResidentTimer" )]
	public class ResTimer
	{
		[XmlAttribute ( "min" )]
		public float min;

		[XmlAttribute ( "max" )]
		public float max;

	}
}
