/*
 * Maps the PantyCollection XML, a Version number plus a Panties list of Panty items, onto a
 * container that XmlSerializer writes to a file or reads back. On Android and iOS, Load chooses
 * between a saved file at path and the bundled XML/panties asset by Version. On other platforms it
 * reads the bundled asset XML/ plus path. LoadFromText parses an XML string.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

[ XmlRoot ( "PantyCollection" ) ]
public class PantyContainer 
{
	/// <summary>
	/// Load uses this number to decide which of the saved and bundled copies is returned.
	/// </summary>
	public int Version;
	
	[XmlArray ( "Panties" )]
	[ XmlArrayItem ( "Panty" ) ]
	
	public PantyItem [] Panties;
	
	/// <summary>
	/// FileMode.Create truncates an existing file, so the whole list is rewritten on each call.
	/// </summary>
	public void Save ( string path )
	{
		string fullPath = path;

		XmlSerializer serializer = new XmlSerializer ( typeof(PantyContainer) );

		FileStream stream 	= new FileStream( fullPath , FileMode.Create );
		using( stream )
		{
			serializer.Serialize ( stream , this );
		}
		stream.Close ();
	}
	
	public static PantyContainer Load ( string path )
	{
		string fullPath = path;
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			// The file check only decides whether a comparison happens; the bundled asset is read
			// on both branches, so it must exist.
			if(File.Exists(fullPath))
			{

				XmlSerializer serializer = new XmlSerializer(typeof(PantyContainer));
				XmlSerializer serializerResource = new XmlSerializer(typeof(PantyContainer));				
				FileStream fsCurrentVersioning 	= new FileStream ( fullPath , FileMode.Open );
				PantyContainer _currentVersion;
				PantyContainer _newVersion;
				
				using( fsCurrentVersioning )
				{
					////CHECK VERSIONING
					//Get Current Version
					object _CurrentVersion = serializer.Deserialize(fsCurrentVersioning);
					fsCurrentVersioning.Close();
					_currentVersion  = _CurrentVersion as PantyContainer;
					
					//Get new Version
					TextAsset 	ResultData	= Resources.Load( "XML/panties" , typeof(TextAsset ) ) as TextAsset ;
					var strReader = new MemoryStream(ResultData.bytes);
					
					object _NewVersion = serializerResource.Deserialize(strReader);
					strReader.Close();
					_newVersion = _NewVersion as PantyContainer ;
					
					
					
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
				XmlSerializer serializerResource = new XmlSerializer(typeof(PantyContainer));				
				TextAsset 	ResultData	= Resources.Load( "XML/panties" , typeof(TextAsset ) ) as TextAsset ;
				var strReader = new MemoryStream(ResultData.bytes);
				
				object _NewVersion = serializerResource.Deserialize(strReader);
				
				strReader.Close();
				return _NewVersion as PantyContainer ;
				
			}
		}else //For the Console
		{
			XmlSerializer serializerResource = new XmlSerializer(typeof(PantyContainer));			
			TextAsset 	ResultData	= Resources.Load( "XML/" + path , typeof(TextAsset ) ) as TextAsset ;
			var strReader = new MemoryStream(ResultData.bytes);
			
			object _NewVersion = serializerResource.Deserialize(strReader);
			
			strReader.Close();
			return _NewVersion as PantyContainer ;
			
		}
	}

	public static PantyContainer LoadFromText ( string text )
	{
		XmlSerializer 	serializer 			= new XmlSerializer(typeof(PantyContainer));
		return serializer.Deserialize (new StringReader(text)) as PantyContainer ;
	}
}
