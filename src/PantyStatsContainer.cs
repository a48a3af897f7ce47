/*
 * Stores per-item panty statistics as a versioned PantyStats XML document that XmlSerializer saves
 * to a file and reloads. On Android and iOS, Load compares the saved file with the bundled
 * XML/pantyStats asset. When the bundled Version is higher, it passes the saved container to
 * DataManager.Instance.savePantyStats and then returns the bundled one. Other platforms read a
 * bundled asset named XML/ plus path, and LoadFromText parses a string.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

[ XmlRoot ( "PantyStats" ) ]
public class PantyStatsContainer 
{
	[XmlArray ( "Panties" )]
	[ XmlArrayItem ( "Panty" ) ]
	
	public PantyStats [] Panties;
	/// <summary>
	/// Serialized after the Panties list, as a sibling element under the PantyStats root.
	/// </summary>
	public int Version;
	
	public void Save ( string path )
	{
		string fullPath = path;

		XmlSerializer serializer = new XmlSerializer ( typeof(PantyStatsContainer) );

		FileStream stream 	= new FileStream( fullPath , FileMode.Create );
		using( stream )
		{
			serializer.Serialize ( stream , this );
		}
		stream.Close ();
	}
	
	/// <summary>
	/// On every branch, a missing TextAsset makes the .bytes read throw, and malformed XML makes
	/// Deserialize throw InvalidOperationException.
	/// </summary>
	public static PantyStatsContainer Load ( string path )
	{
		string fullPath = path;
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			if(File.Exists(fullPath))
			{

				XmlSerializer serializer = new XmlSerializer(typeof(PantyStatsContainer));
				XmlSerializer serializerResource = new XmlSerializer(typeof(PantyStatsContainer));				
				FileStream fsCurrentVersioning 	= new FileStream ( fullPath , FileMode.Open );
				PantyStatsContainer _currentVersion;
				PantyStatsContainer _newVersion;
				
				using( fsCurrentVersioning )
				{
					////CHECK VERSIONING
					//Get Current Version
					object _CurrentVersion = serializer.Deserialize(fsCurrentVersioning);
					fsCurrentVersioning.Close();
					_currentVersion  = _CurrentVersion as PantyStatsContainer;
					
					//Get new Version
					TextAsset 	ResultData	= Resources.Load( "XML/pantyStats" , typeof(TextAsset ) ) as TextAsset ;
					var strReader = new MemoryStream(ResultData.bytes);
					
					object _NewVersion = serializerResource.Deserialize(strReader);
					strReader.Close();
					_newVersion = _NewVersion as PantyStatsContainer ;
					
					
					
					//compare and Return
					if(_newVersion.Version > _currentVersion.Version)
					{
						DataManager.Instance.savePantyStats(_currentVersion);
						return _newVersion;
					}else
					{
						return _currentVersion;
					}
				}
				
			}else //File Does Not Exist
			{
				XmlSerializer serializerResource = new XmlSerializer(typeof(PantyStatsContainer));				
				TextAsset 	ResultData	= Resources.Load( "XML/pantyStats" , typeof(TextAsset ) ) as TextAsset ;
				var strReader = new MemoryStream(ResultData.bytes);
				
				object _NewVersion = serializerResource.Deserialize(strReader);
				
				strReader.Close();
				return _NewVersion as PantyStatsContainer ;
				
			}
		}else //For the Console
		{
			// Here path is a resource name relative to XML/, not a file path.
			XmlSerializer serializerResource = new XmlSerializer(typeof(PantyStatsContainer));			
			TextAsset 	ResultData	= Resources.Load( "XML/" + path , typeof(TextAsset ) ) as TextAsset ;
			var strReader = new MemoryStream(ResultData.bytes);
			
			object _NewVersion = serializerResource.Deserialize(strReader);
			
			strReader.Close();
			return _NewVersion as PantyStatsContainer ;
			
		}
	}

	public static PantyStatsContainer LoadFromText ( string text )
	{
		XmlSerializer 	serializer 			= new XmlSerializer(typeof(PantyStatsContainer));
		return serializer.Deserialize (new StringReader(text)) as PantyStatsContainer ;
	}
}
