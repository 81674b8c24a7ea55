using System ;
using System.IO ;
using System.Runtime.Serialization ;
using System.Runtime.Serialization.Formatters.Binary ;
using Valbezo.Utils ;
using UnityEngine ;

namespace Valbezo.Game
{
	/// <summary>
	/// Writes data with BinaryFormatter, either to a file or base64-encoded into PlayerPrefs under
	/// "MainSave".
	/// </summary>
	public class UserSettingsSerialization
	{
		public UserSettingsSerialization ()
		{
		}

		/// <summary>
		/// A save or load within 5 seconds of the previous one only logs a warning. Nothing is
		/// blocked.
		/// </summary>
		private const float DELAY_WARNING = 5.0f ;

		private static float _lastSaveTime = -1f ;

		private static float _lastloadTime = -1f ;


		/// <summary>
		/// When whisper sync is on, the save must be a real file so the cloud can sync it.
		/// </summary>
		private static bool bUsePlayerPref
		{
			get
			{
				//Sav file cannot be store in playerpref when we have to use it in cloud
				if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
					return false ;
				if (PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.public.save") == "true")
					return false ;
				return true ;
			}
		}

		private static string currentFilePath
		{
			get
			{
				// Inside the app's private data folder, named by bundle id.
				if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true")
					return String.Format("/data/data/{0}/SaveData.mdo", PlatformBridge.Instance.GetBuildConfigVariable("valbezo.application.bundleid")) ;
				if (PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.public.save") == "true")
					return "/storage/emulated/0/media/SaveData.mdo" ;

				return Application.persistentDataPath + "/SaveData.mdo" ;
			}
		}
		
		public static bool DoesFileExist
		{
			get
			{
				// Checks the file only. In PlayerPrefs mode this says nothing about saved data.
				return File.Exists (currentFilePath);
			}
		}

		//general serialization binary method
		public static ESaveValbezoError Save<T>( T data )
		{
			string path = currentFilePath ;
		
 			//Check if a Save operation has been done in the last few moments
			if (_lastSaveTime != -1f && Time.time - _lastSaveTime < DELAY_WARNING)
			{
				Debug.LogWarning ("[Save] Last Save occured in the last " + DELAY_WARNING + " sec");
			}
			
			_lastSaveTime = Time.time ;

			try 
			{
				//Serialize in memory first: the file is written only once the data is whole, so a
				//failure leaves the existing save as it was and no file open
				Stream stream = new MemoryStream () ;

				//Serialize the data and store it into the stream
			
				BinaryFormatter binFormatter = new BinaryFormatter();
				binFormatter.Binder = new VersionDeserializationBinder();
			
				binFormatter.Serialize (stream, data);

				if (bUsePlayerPref)
				{
					// PlayerPrefs stores strings, so the whole stream is copied out and
					// base64-encoded.
					byte[] saveBytes = new byte[stream.Length] ;
					// Disposing the reader also closes the memory stream.
					using (BinaryReader reader = new BinaryReader (stream))
					{
						reader.BaseStream.Position = 0;
						saveBytes = reader.ReadBytes ((int)stream.Length) ;
					}
					PlayerPrefs.SetString("MainSave", System.Convert.ToBase64String(saveBytes));
				}
				else
					File.WriteAllBytes (path, ((MemoryStream)stream).ToArray ()) ;

				stream.Close();
			}
			catch (Exception e)
			{
				Debug.LogError ("[Save] An exception has occurred while saving data: " + e.Message);
				return ESaveValbezoError.UnknowError ;
			}

			Debug.Log ("[Save] Successfully saved data.");
			return ESaveValbezoError.NoError ;
		}

		//general deserialization binary method
		public static ESaveValbezoError Load<T>( ref T loadedData )
		{

			string path = currentFilePath ;
			bool loadSuccess = true;
		
		
			if (_lastloadTime != -1f && Time.time - _lastloadTime < DELAY_WARNING)
			{
				Debug.LogWarning ("[Save] Last Load occured in the last " + DELAY_WARNING + " sec");
			}
			
			_lastloadTime = Time.time ;

			T dataObject = default( T);
		
			try 
			{
				//Retrieve the file where the serialization is stored
				Stream stream = null ;
				if (bUsePlayerPref)
				{
					string base64Save = PlayerPrefs.GetString("MainSave");
					// An empty string counts as no save. CleanSave writes exactly this.
					if (base64Save == null || base64Save == String.Empty)
						return ESaveValbezoError.FileNotExist ;

					byte[] savedBytes = System.Convert.FromBase64String(base64Save);

					stream = new MemoryStream(savedBytes) ;
				}
				else
				{
					if (!File.Exists (path))
						return ESaveValbezoError.FileNotExist ;

					stream = File.Open (path, FileMode.Open) ;
				}

				//Deserialize the stream into the data object
				BinaryFormatter binFormatter = new BinaryFormatter();
				binFormatter.Binder = new VersionDeserializationBinder(); 


				// The binder rejects any type outside its allow list by throwing, which lands in
				// the catch below; the using closes the file either way.
				using (stream)
				{
					dataObject = (T)binFormatter.Deserialize(stream);
				}
			}
			catch (Exception e)
			{
				Debug.LogError ("[Save] An exception occurred while loading data: " + e.Message);
				loadSuccess = false;
			}
		
			// Any failure or null result reports FileNotExist. loadedData is written only on
			// success.
			if (loadSuccess == true && dataObject != null)
			{
				Debug.Log ("[Save] Successfully loaded save data.");
				loadedData = dataObject;
				return ESaveValbezoError.NoError ;
			}
			else
			{
				Debug.LogError ("[Save] Could not load data.");
				return ESaveValbezoError.FileNotExist ;
			}
		}
		
		//Method to delete the save file
		public static ESaveValbezoError CleanSave ()
		{
			// In PlayerPrefs mode the key is emptied rather than removed. Load treats empty as
			// missing.
			if (!bUsePlayerPref)
				File.Delete(currentFilePath);
			else
				PlayerPrefs.SetString("MainSave", String.Empty) ;
			return ESaveValbezoError.NoError ;
		}

	} // class UserSettingsSerialization

/// <summary>
/// Resolves each type against the running assembly first, so saves from another build still bind,
/// then against the recorded assembly. Types off the allow list throw SerializationException.
/// </summary>
public sealed class VersionDeserializationBinder: SerializationBinder
{
public override Type BindToType( string assemblyName, string typeName )
{
    if ( !String.IsNullOrEmpty( assemblyName ) && !String.IsNullOrEmpty( typeName ) )
    {
        Type typeToDeserialize = null ;
		
        string requestedAssemblyName = assemblyName;
        assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
        
        // The following line of code returns the type.
        typeToDeserialize = Type.GetType( String.Format( "{0}, {1}", typeName, assemblyName ) );
        if ( typeToDeserialize == null )
            typeToDeserialize = Type.GetType( String.Format( "{0}, {1}", typeName, requestedAssemblyName ) );

        if ( typeToDeserialize == null || !IsAllowedType( typeToDeserialize ) )
            throw new SerializationException( "Unexpected type in save data: " + typeName );

        return typeToDeserialize;
    }
	
    return null;
}

/// <summary>
/// Allows arrays of allowed types, primitives, enums, string, object, SaveData,
/// Vector3Serializable, and generic collections. Each concrete value inside an object slot is bound
/// and checked separately.
/// </summary>
private static bool IsAllowedType( Type type )
{
    if ( type.IsArray )
        return IsAllowedType( type.GetElementType() );
    if ( type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object) )
        return true;
    if ( type == typeof(SaveData) || type == typeof(Vector3Serializable) )
        return true;
    // Only mscorlib's System.Collections.Generic qualifies, and every type argument must pass too.
    // E.g. Dictionary<EEnvDict, Dictionary<string, object>> passes.
    if ( type.IsGenericType && type.Assembly == typeof(object).Assembly
         && type.Namespace == "System.Collections.Generic" )
    {
        foreach ( Type argument in type.GetGenericArguments() )
        {
            if ( !IsAllowedType( argument ) )
                return false;
        }
        return true;
    }
    return false;
}
}

} // namespace Valbezo.Game
