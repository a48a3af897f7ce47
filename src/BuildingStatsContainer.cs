/*
 * Holds per-building progress as a versioned BuildingStats XML document, with the same save, load
 * and parse paths as the building catalogue. On Android and iOS, Load compares the saved file with
 * the bundled XML/buildingStats asset. When the bundled Version is higher, it passes the saved
 * container to DataManager.Instance.saveBuildingStats and then returns the bundled one. On other
 * platforms it reads a bundled asset named by path.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[ XmlRoot ( "BuildingStats" ) ]
public class BuildingStatsContainer 
{
	[XmlArray ( "Buildings" )]
	[ XmlArrayItem ( "Building" ) ]
	
	public BuildingStats [] Buildings;
	public int Version;
	
	/// <summary>
	/// Overwrites or creates the file at path with the serialized container.
	/// </summary>
	public void Save ( string path )
	{
		string fullPath = path;
		
		XmlSerializer serializer = new XmlSerializer ( typeof(BuildingStatsContainer) );

		FileStream stream 	= new FileStream( fullPath , FileMode.Create );
		using( stream )
		{
			serializer.Serialize ( stream , this );
		}
		stream.Close ();
	}
	
	public static BuildingStatsContainer Load ( string path )
	{

		string fullPath = path;
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			// Both the saved file and the bundled asset are deserialized on every load, so a
			// missing resource throws here even when a saved file exists.
			if(File.Exists(fullPath))
			{

				XmlSerializer serializer = new XmlSerializer(typeof(BuildingStatsContainer));
				XmlSerializer serializerResource = new XmlSerializer(typeof(BuildingStatsContainer));				
				FileStream fsCurrentVersioning 	= new FileStream ( fullPath , FileMode.Open );
				BuildingStatsContainer _currentVersion;
				BuildingStatsContainer _newVersion;
				
				using( fsCurrentVersioning )
				{
					////CHECK VERSIONING
					//Get Current Version
					object _CurrentVersion = serializer.Deserialize(fsCurrentVersioning);
					fsCurrentVersioning.Close();
					_currentVersion  = _CurrentVersion as BuildingStatsContainer;
					
					//Get new Version
					TextAsset 	ResultData	= Resources.Load( "XML/buildingStats" , typeof(TextAsset ) ) as TextAsset ;
					var strReader = new MemoryStream(ResultData.bytes);
					
					object _NewVersion = serializerResource.Deserialize(strReader);
					strReader.Close();
					_newVersion = _NewVersion as BuildingStatsContainer ;
					
					
					
					//compare and Return
					if(_newVersion.Version > _currentVersion.Version)
					{
						DataManager.Instance.saveBuildingStats(_currentVersion);
						return _newVersion;
					}else
					{
						return _currentVersion;
					}
				}
				
			}else //File Does Not Exist
			{
				XmlSerializer serializerResource = new XmlSerializer(typeof(BuildingStatsContainer));				
				TextAsset 	ResultData	= Resources.Load( "XML/buildingStats" , typeof(TextAsset ) ) as TextAsset ;
				var strReader = new MemoryStream(ResultData.bytes);
				
				object _NewVersion = serializerResource.Deserialize(strReader);
				
				strReader.Close();
				return _NewVersion as BuildingStatsContainer ;
				
			}
		}else //For the Console
		{
			XmlSerializer serializerResource = new XmlSerializer(typeof(BuildingStatsContainer));			
			TextAsset 	ResultData	= Resources.Load( "XML/" + path , typeof(TextAsset ) ) as TextAsset ;
			var strReader = new MemoryStream(ResultData.bytes);
			
			object _NewVersion = serializerResource.Deserialize(strReader);
			
			strReader.Close();
			return _NewVersion as BuildingStatsContainer ;
			
		}
	}

	public static BuildingStatsContainer LoadFromText ( string text )
	{
		XmlSerializer 	serializer 			= new XmlSerializer(typeof(BuildingStatsContainer));
		return serializer.Deserialize (new StringReader(text)) as BuildingStatsContainer ;
	}

	/// <summary>
	/// Each Building entry is keyed by its id attribute; locked, comingSoon and hiscore are child
	/// elements.
	/// </summary>
	public class BuildingStats
	{
		[XmlAttribute ( "id" )] 
		public string id;

		public bool locked;
		public bool comingSoon;
		public int hiscore;
	}
	
}
