/*
 * Talks to a remote map-sharing server for signing in, registering, uploading, listing,
 * downloading, loading and rating player-made levels, and keeps the session in static fields. All
 * requests go through SendWebRequest. It wraps the given values in braces behind a fixed prefix,
 * appends the database version, encrypts the result into one "data" form field, and reports
 * success only when the reply text starts with '0'. Replies are tab-separated, with the status in
 * field 0 and the payload from field 1 on. Sign-in fills RemoteId and the completed and played map
 * sets, and every request other than sign-in and registration sends RemoteId and UniqueID. Most
 * public methods are coroutines that check connectivity through GameManager first and, on failure,
 * show an error window or return to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Events;
using UnityEngine.Networking;

public static class DBManager
{
	/// <summary>
	/// Sent as the last braced field of every encrypted payload that SendWebRequest builds, after
	/// all the values the caller supplies.
	/// </summary>
	private const string CURRENT_DATABASE_VERSION = "2";
	/// <summary>
	/// The report, load-feedback, like, dislike, clear, play and completion calls identify the map
	/// by its MapId. When this is null, the MapId slot is null and becomes an empty pair of braces
	/// in the payload.
	/// </summary>
	public static MapInfo CurrentMapInfo;
	/// <summary>
	/// LoggedIn reports signed in for any non-null value; sign-in and registration send it together
	/// with Console and UniqueID.
	/// </summary>
	public static string UserName;
	/// <summary>
	/// Server-side player id, parsed from field 1 of a successful sign-in reply and sent with
	/// UniqueID on later requests.
	/// </summary>
	public static int RemoteId;
	public static int Console;
	/// <summary>
	/// Sign-in stops at once while this is null, but registration sends it without that check.
	/// </summary>
	public static string UniqueID;
	public static string PS4AccountID;
	/// <summary>
	/// Counts random-map attempts that passed the connectivity check, including attempts whose
	/// request fails afterwards.
	/// </summary>
	public static int MapsChecked;
	public static bool LoggedIn
	{
		get
		{
			return UserName != null;
		}
	}

	/// <summary>
	/// Only the name is cleared. RemoteId, UniqueID and the map id sets keep their values until a
	/// later sign-in overwrites RemoteId and empties the sets.
	/// </summary>
	public static void LogOut()
	{
		UserName = null;
	}
	
	//CALLED FROM MAIN MENU. CALLED AFTER REGISTER.
	public static IEnumerator SigninPlayer(bool closeLoadingScreen = true)
	{
		// Asks the server for the account matching Console, UniqueID and UserName. A '0' reply
		// fills RemoteId and the completed and played map sets. A failed reply is either routed to
		// registration, which then signs in again, or switches the game offline and shows the main
		// menu.
		Debug.Log("Signing in player");
		//if you failed to get internetconnection.
		if (GameManager.Instance?.CurrentNetworkState == OnlineState.Offline)
		{
			yield break;
		}
		if (UniqueID == null)
		{
			yield break;
		}
		
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_GetRegisteredUser.php";
		List<string> data = new List<string> {Console.ToString(), UniqueID, UserName};
		yield return SendWebRequest(url, data, null, (success, response) =>
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});
		if (webrequestWasSuccessful == false)
		{
			// An empty reply or one starting with a digit, such as a non-zero status "3", goes to
			// registration. Any other failure text, such as the network error message
			// SendWebRequest passes on, takes the offline branch.
			if (webrequestResponse.Length <= 0 || char.IsDigit(webrequestResponse[0]))
			{
				LoadingScreenUIWindow.ActiveUIWindow.SetProgress(0.6f);
				// Progress is set before registering. closeLoadingScreen is passed through, so the
				// nested sign-in keeps the caller's choice about the loading window.
				yield return RegisterRemotePlayer(closeLoadingScreen);
			}
			else
			{
				LoadingScreenUIWindow.ActiveUIWindow.Close();
				GameManager.Instance.CurrentOnlineState = OnlineState.Offline;
				MainMenuUIWindow.OpenWindow();
			}
			yield break;
		}
		else
		{
			LoadingScreenUIWindow.ActiveUIWindow.SetProgress(1f);
			// Example: reply "0\t42\t1-2-3\t5-7" gives RemoteId 42, completed maps {1,2,3} and
			// played maps {5,7}.
			string[] parsed_result = webrequestResponse.Split('\t');
			RemoteId = int.Parse(parsed_result[1]);
			GameManager.Instance.CurrentOnlineState = OnlineState.Online;
			// Both sets are emptied before they are refilled, so ids from an earlier sign-in don't
			// remain.
			OnlineMapDataSaveLoad.CompletedMaps.Clear();
			OnlineMapDataSaveLoad.PlayedMaps.Clear();
				//Existing maps is formatted 1-2-3-4-5-6 where 1, 2, 3 etc are ids. When parsing we do string.split('-')
				string completed_maps = parsed_result[2];
				// An empty field splits into one empty string, which fails TryParse and adds
				// nothing; non-numeric pieces are skipped the same way.
				string[] completed_ids = completed_maps.Split('-');
				foreach (string converted_id in completed_ids)
				{
					//We create int variable.
					
					int remote_id = 0;

					//We try and parse string to int
					if (int.TryParse(converted_id, out remote_id))
					{
						//We successfully parsed it to int, so we add it to our map collection for later use.
						OnlineMapDataSaveLoad.CompletedMaps.Add(remote_id);
					}
				}
				string played_maps = parsed_result[3];
				string[] played_ids = played_maps.Split('-');
				foreach (string converted_id in played_ids)
				{
					//We create int variable.
					
					int remote_id = 0;

					//We try and parse string to int
					if (int.TryParse(converted_id, out remote_id))
					{
						//We successfully parsed it to int, so we add it to our map collection for later use.
						OnlineMapDataSaveLoad.PlayedMaps.Add(remote_id);
					}
				}
			if (closeLoadingScreen && LoadingScreenUIWindow.ActiveUIWindow)
				LoadingScreenUIWindow.ActiveUIWindow.Close();
			Debug.Log("Signed in player");
		}
	}

	//CALLED FROM CALL "SIGNIN PLAYER". This is called when you signin a player that previously didn't exist.
	public static IEnumerator RegisterRemotePlayer(bool closeLoadingScreen = true)
	{
		// Creates the account for Console, UniqueID and UserName. On failure it closes any loading
		// window and goes offline. On success it waits and calls SigninPlayer again, so the two
		// coroutines alternate until sign-in succeeds, registration fails, or sign-in fails with
		// non-status text.
		Debug.LogError("RegisterRemotePlayer");
		if (GameManager.Instance?.CurrentNetworkState == OnlineState.Offline)
		{
			yield break;
		}
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_RegisterUser.php";
		List<string> data = new List<string> {Console.ToString(), UniqueID, UserName};
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
			});
		if(webrequestWasSuccessful == false)
		{
			if (LoadingScreenUIWindow.ActiveUIWindow)
				LoadingScreenUIWindow.ActiveUIWindow.Close();
			GameManager.Instance.CurrentOnlineState = OnlineState.Offline;
			yield break;
		}
		else
		{
			yield return new WaitForSeconds(0.5f); //Wait for the database to handle the insertion.
			yield return SigninPlayer(closeLoadingScreen);
		}
	}

	//CALLED FROM CALL
	public static IEnumerator LevelExists(string levelName)
	{
		// Asks the server whether levelName may be used before an upload. Any unsuccessful reply,
		// whatever its cause, shows the name-taken error. Success hands control to the open
		// remote-save window's AllowSave, and nothing happens if no such window is active.
		Debug.Log("Checking if level " + levelName + " exists");
		
		// The state read on the next line is what CheckInternetConnection leaves once it has
		// finished, which is why the check is yielded rather than only started.
		yield return GameManager.Instance.CheckInternetConnection(false);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			GameManager.CreateErrorWindow(delegate
			{
			}, "UNABLE_TO_CONNECT_TEXT", "ERROR_TITLE_TEXT", false, true);
			yield break;
		}
		
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_LevelExistsCheck.php";
		List<string> data = new List<string> {levelName, RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
			});
		if (webrequestWasSuccessful == false)
		{
			GameManager.CreateErrorWindow(delegate
			{
			}, "NAME_TAKEN_TEXT", "ERROR_TITLE_TEXT", false, true);
		}
		else if (RemoteSaveUIWindow.ActiveUIWindow)
		{
			yield return RemoteSaveUIWindow.ActiveUIWindow.AllowSave();
		}
	}

	//CALLED FROM CALL
	public static IEnumerator SaveLevelRemote(string levelName, string binaryData)
	{
		// Uploads in two requests. The save request returns the new file id in field 1, and after
		// a pause a second request confirms the save with that id. Only when both succeed does it
		// show the success window, turn off further remote saves and write binaryData to the local
		// level file.
		yield return GameManager.Instance.CheckInternetConnection(false);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			GameManager.CreateErrorWindow(delegate
			{
			}, "UNABLE_TO_CONNECT_TEXT", "UNABLE_TO_CONNECT_TITLE", false, true);
			yield break;
		}
		
		LevelEditorSaveLoad.Translated = false;
		LevelEditorSaveLoad.TranslatedTooltips = string.Empty;
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_LevelDataSaver_New.php";
		// The level data travels inside the encrypted payload, while the level name goes as a
		// separate plain form field.
		List<string> additionalData = new List<string> {binaryData, RemoteId.ToString(), UniqueID};
		Dictionary<string, string> additionalFields = new Dictionary<string, string>
		{
			{"levelname", levelName}
		};
		yield return SendWebRequest(url, additionalData, additionalFields, delegate(bool success, string response)
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});
		if (webrequestWasSuccessful == false)
		{
			string error = "";
			if (webrequestResponse.Length > 0)
			{
				// Example: a reply starting with '6' picks BANNED_TEXT and one starting with '7'
				// picks QUICK_UPLOAD_ERROR_TEXT. Any other reply, or an empty one, leaves the
				// message key as an empty string.
				switch (webrequestResponse[0])
				{
					case '6': //Is Banned
						error = "BANNED_TEXT";
						break;
					case '7': //Has Quickplay enabled map for normal mode.
						error = "QUICK_UPLOAD_ERROR_TEXT";
						break;
				}
			}
			GameManager.CreateErrorWindow(delegate
			{
				GameManager.Instance.OpenEditorMode();
			}, error, "UPLOAD_UNSUCCESFUL_TITLE", false, true);
			yield break;
		}
		// A realtime wait is unaffected by Time.timeScale.
		yield return new WaitForSecondsRealtime(3f);
		string[] resultIds = webrequestResponse.Split('\t');
		// fileId is the second tab-separated field of the first reply; webrequestResponse and the
		// success flag are then reused for the verification reply.
		string fileId = resultIds[1];
		url = "http://brilerio.example/HiddenPHPFiles/Secured_VerifyMapSaveCompleted.php";
		additionalData = new List<string> {fileId, RemoteId.ToString(), UniqueID};

		yield return SendWebRequest(url, additionalData, null, delegate(bool success, string response)
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});
		if (webrequestWasSuccessful == false)
		{
			GameManager.CreateErrorWindow(delegate
			{
				GameManager.Instance.OpenEditorMode();
			}, "UNABLE_TO_UPLOAD", "UPLOAD_UNSUCCESFUL_TITLE", false, true);
			yield break;
		}
		
		// The callback passed here returns every character, interactable object and animation to
		// its start and then reopens the editor. It runs when the window invokes it, not at this
		// line.
		GameManager.CreateErrorWindow(delegate
		{
			//OnCompletedSaveing
			foreach (CharacterMovebehaviour characterMovebehaviour in CharacterMovebehaviour.Characters)
			{
				characterMovebehaviour.ResetToInitialLocation();
			}
			foreach (UniqueIdentificationComponent component in UniqueIdentificationComponent.AllUniqueObjects)
			{
				if(component.GetComponent<InteractableObject>())
				{
					component.GetComponent<InteractableObject>().ResetToStart();
				}
				if (component.GetComponent<AnimationHandler>())
					component.GetComponent<AnimationHandler>().ResetAnimation();
			}
			GameManager.Instance.OpenEditorMode();
		}, "UPLOAD_SUCCESFUL_TEXT", "UPLOAD_SUCCESFUL_TITLE", false, true);
		GameManager.Instance.CanSaveRemote = false; //Disable the ability to save remote, so we can't upload multiple times.
		// The path is built from GameManager's folder and CurrentLevelName, not from the levelName
		// argument.
		string filePath = GameManager.Instance.FolderLocation + "/" + GameManager.Instance.CurrentLevelName + ".hidden";
		
		//we need to update "SAVED" file, our internal DB wasn't updated (however server was)
		try
		{
			// A write failure is only logged, because by now the upload has succeeded and the
			// success window has been queued.
			File.WriteAllText(filePath, binaryData);
		}
		catch (Exception e)
		{
			Debug.LogError("Failed to save data from online map, msg: " + e.Message);
		}
	}



	//CALLED FROM LEVELSELECTION
	public static IEnumerator GetAllRemoteLevels(int mapType, string searchPlayer, string searchMap,
		int collectionAmount, int page, int sorting)
	{
		// Fetches one page of online levels behind a loading window. On failure it closes the
		// level selection and loading windows and reopens the main menu. On success it passes
		// every tab-separated field to the selection window.
		LoadingScreenUIWindow.OpenWindow("LOADING_REMOTE_LEVELS_TITLE", true);
		yield return GameManager.Instance.CheckInternetConnection(false);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			GameManager.CreateErrorWindow(delegate
			{
			}, "UNABLE_TO_CONNECT_TEXT", "UNABLE_TO_CONNECT_TITLE", false, true);
			LoadingScreenUIWindow.ActiveUIWindow.Close();
			yield break;

		}
		yield return null;
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_CollectAllOnlineLevels_New_WithPS.php";
		// The nine values go in this order: RemoteId, UniqueID, Console, mapType, player search,
		// map search, page size, page, sorting.
		List<string> additionalData =
			new List<string>
			{
				RemoteId.ToString(), UniqueID, Console.ToString(), mapType.ToString(), searchPlayer, searchMap,
				collectionAmount.ToString(), page.ToString(), sorting.ToString()
			};
		yield return SendWebRequest(url, additionalData, null, delegate(bool success, string response)
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});
		if (!webrequestWasSuccessful)
		{
			//Something has happend.
			GameManager.CreateErrorWindow(delegate
			{
			}, "UNABLE_TO_CONNECT_TEXT", "UNABLE_TO_CONNECT_TITLE", false, true);
			Debug.LogError("Level collection failed to return any levels. Error #" + webrequestResponse);
			if (EditorLevelSelectionUIWindow.ActiveUIWindow)
				EditorLevelSelectionUIWindow.ActiveUIWindow.Close();
			MainMenuUIWindow.OpenWindow();
			if (LoadingScreenUIWindow.ActiveUIWindow)
				LoadingScreenUIWindow.ActiveUIWindow.Close();
			yield break;
		}

		// The split array still begins with the status field at index 0, and the selection window
		// must be open here because it is dereferenced without a check.
		yield return EditorLevelSelectionUIWindow.ActiveUIWindow.GetAllLevels(webrequestResponse.Split('\t'));
	}

	/// <summary>
	/// Sends the same request as GetAllRemoteLevels but opens no loading window and skips the
	/// connectivity check. On failure it gives the selection window an empty array instead of
	/// opening the main menu.
	/// </summary>
	public static IEnumerator GetAllRemoteMapsNoLoadingWindow(int mapType, string searchPlayer, string searchMap,
		int collectionAmount, int page, int sorting)
	{
		yield return null;

		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_CollectAllOnlineLevels_New_WithPS.php";
		List<string> additionalData =
			new List<string>
			{
				RemoteId.ToString(), UniqueID, Console.ToString(), mapType.ToString(), searchPlayer, searchMap,
				collectionAmount.ToString(), page.ToString(), sorting.ToString()
			};
		yield return SendWebRequest(url, additionalData, null, delegate(bool success, string response)
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});
		if (!webrequestWasSuccessful)
		{
			yield return EditorLevelSelectionUIWindow.ActiveUIWindow.GetAllLevels(new string[0]);
			yield break;
		}

		yield return EditorLevelSelectionUIWindow.ActiveUIWindow.GetAllLevels(webrequestResponse.Split('\t'));
	}
	/// <summary>
	/// Collects the signed-in player's own maps. The callback gets (false, null) when offline or
	/// when the request fails, and (true, fields) on success, where fields is the split reply with
	/// the status still at index 0. This method does not close the loading window it opens.
	/// </summary>
	public static IEnumerator DownloadCurrentUserMapsFromDB(Action<bool, string[]> onCompleteClbk = null)
	{
		LoadingScreenUIWindow.OpenWindow("LOADING_GET_MY_LEVELS_TITLE", true);
		yield return GameManager.Instance.CheckInternetConnection(false);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			onCompleteClbk?.Invoke(false, null);
			yield break;

		}
		yield return null;
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_CollectPlayerMaps.php";
		List<string> additionalData =
			new List<string>
			{
				RemoteId.ToString(), UniqueID
			};
		yield return SendWebRequest(url, additionalData, null, delegate(bool success, string response)
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});
		if (!webrequestWasSuccessful)
		{
			onCompleteClbk?.Invoke(false, null);
			yield break;
		}
		onCompleteClbk?.Invoke(true, webrequestResponse.Split('\t'));
	}

	/// <summary>
	/// Downloads the data of map id and loads it under levelName; field 1 of the reply holds the
	/// Base64 level data. Any failure returns to the main menu with the load error.
	/// </summary>
	public static IEnumerator LoadRemoteLevel(int id, string levelName)
	{
		LoadingScreenUIWindow.OpenWindow("LOADING_CHECK_ONLINE_CONNECTION_TITLE", true);
		yield return GameManager.Instance.CheckInternetConnection(false);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
			yield break;
			
		}
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_LevelDataCollector.php";
		List<string> additionalData = new List<string> {id.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, additionalData, null, delegate(bool success, string response)
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});
		if (!webrequestWasSuccessful)
		{
			ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
			yield break;
		}

		string[] parsed_result = webrequestResponse.Split('\t');
		// Base64 text comes in groups of four characters, so a length that is zero or not a
		// multiple of 4 is rejected before decoding. For example, 12 characters decode to at most
		// 9 bytes.
		if (parsed_result[1].Length > 0 && parsed_result[1].Length % 4 == 0)
		{
			Debug.Log("Reading webresult of length: "+parsed_result[1].Length);
			byte[] savedData = Convert.FromBase64String(parsed_result[1]);
			yield return LevelEditorSaveLoad.RemoteLoadLevel(savedData, levelName);
			// The play is recorded in analytics only after the level-load coroutine has finished.
			HiddenAnalytics.Instance.PlayOnlineMap();
		}
		else
		{
			Debug.Log("The webresult was incorrectly formatted. Length was: "+parsed_result[1].Length);
			ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
			yield break;
		}

	}

	/// <summary>
	/// Loads a map from locally stored downloaded data, with no network request. Null or empty data
	/// shows the download error, whose callback returns to the main menu.
	/// </summary>
	public static IEnumerator LoadDownloadedLevel(MapInfo info)
	{
		string mapData = OnlineMapDataSaveLoad.GetDownloadedMapData(info);
		if(mapData == "" || mapData == null)
		{
			GameManager.CreateErrorWindow(delegate
			{
				GameManager.Instance.ToggleMainMenu(true);
			}, "UNABLE_TO_DOWNLOAD_TEXT", "UNABLE_TO_DOWNLOAD_TITLE", false, true);
			yield break;
		}

		byte[] savedData = Convert.FromBase64String(mapData);
		yield return LevelEditorSaveLoad.RemoteLoadLevel(savedData, info.LevelName);
		HiddenAnalytics.Instance.PlayOnlineMap();
	}

	/// <summary>
	/// Asks the server for a random map. Field 1 is Base64 for a serialized string that holds the
	/// level data, and fields 2 to 8 go to LevelEditorSaveLoad, with 3, 5, 6, 7 and 8 parsed as
	/// integers.
	/// </summary>
	public static IEnumerator LoadRandomRemoteLevel()
	{
		LoadingScreenUIWindow.OpenWindow("LOADING_GET_RANDOM_MAP_TITLE", true);
		yield return GameManager.Instance.CheckInternetConnection(false);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "UNABLE_TO_CONNECT_TEXT");
			yield break;
		}

		MapsChecked++;
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_FindRandomMap.php";
		List<string> additionalData = new List<string> {RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, additionalData, null, delegate(bool success, string response)
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});
		if (!webrequestWasSuccessful)
		{
			ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
			yield break;
		}

		string[] parsed_result = webrequestResponse.Split('\t');
		string leveldata;
		// The stream over the decoded bytes is disposed when the block ends. A read failure
		// returns to the main menu instead of letting the exception escape the coroutine.
		using (MemoryStream movestream = new MemoryStream(Convert.FromBase64String(parsed_result[1])))
		{
			try
			{
				leveldata = ReadSerializedString(movestream);
			}
			catch (Exception)
			{
				ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
				yield break;
			}
		}

		yield return LevelEditorSaveLoad.LoadRandomRemoteLevel(leveldata, parsed_result[2], int.Parse(parsed_result[3]),
			parsed_result[4], int.Parse(parsed_result[5]), int.Parse(parsed_result[6]), int.Parse(parsed_result[7]),
			int.Parse(parsed_result[8]));
		HiddenAnalytics.Instance.PlayOnlineMap();
	}

	//Reads a single serialized string record (header, string record) without a general-purpose deserializer.
	private static string ReadSerializedString(Stream stream)
	{
		// Reads a header byte that must be 0, skips 16 bytes, reads a record byte that must be 6,
		// and skips a 4-byte integer. BinaryReader.ReadString then reads a 7-bit-encoded length
		// followed by that many UTF-8 bytes. leaveOpen is true, so the caller's stream stays open.
		// Any other layout throws InvalidDataException, and a stream that ends early throws
		// EndOfStreamException.
		using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
		{
			if (reader.ReadByte() != 0)
				throw new InvalidDataException("Missing serialization header");
			reader.ReadBytes(16);
			if (reader.ReadByte() != 6)
				throw new InvalidDataException("Expected a string record");
			reader.ReadInt32();
			return reader.ReadString();
		}
	}

	/// <summary>
	/// Deletes mapId on the server. When offline it returns to the main menu and stops. A failed
	/// request logs and queues an error window, but My Maps still reopens when returnTowindow is
	/// true.
	/// </summary>
	public static IEnumerator RemovemapFromDatabase(int mapId, bool returnTowindow = true)
	{
		yield return GameManager.Instance.CheckInternetConnection(false);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			ReturnToMainMenu("UNABLE_TO_CONNECT_TITLE", "UNABLE_TO_CONNECT_TEXT");
			yield break;
		
		}
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_RemovePlayerMadeMap.php";
		List<string> additionalData = new List<string> {mapId.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, additionalData, null, delegate(bool success, string response)
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});

		if (!webrequestWasSuccessful)
		{
			Debug.LogError("Failed to delete map. Error #" + webrequestResponse);
			// ShowLoadingError waits until no loading window is active before it shows the error.
			GameManager.Instance.StartCoroutine(ShowLoadingError("UNABLE_TO_CONNECT_TITLE", "UNABLE_TO_CONNECT_TEXT"));
		}
		if(returnTowindow)
			MyMapsUIWindow.OpenWindow();
	}

	/// <summary>
	/// Reports the current map with the player's credentials. The reply is captured but nothing
	/// here reads it, and when offline it returns to the main menu.
	/// </summary>
	public static IEnumerator ReportMapForViolation()
	{
		yield return GameManager.Instance.CheckInternetConnection(true);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			ReturnToMainMenu("UNABLE_TO_CONNECT_TITLE", "UNABLE_TO_CONNECT_TEXT");
			yield break;
		}
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_ReportMap.php";
		// With CurrentMapInfo null, the first entry is null, and the concatenation in
		// SendWebRequest turns it into "{}".
		List<string> data = new List<string> {CurrentMapInfo?.MapId.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
			});
	}

	/// <summary>
	/// Tells the server the current map failed to load, and stops quietly when offline.
	/// </summary>
	public static IEnumerator UnableToLoadMap()
	{
		yield return GameManager.Instance.CheckInternetConnection(true);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			yield break;
		}
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_UnableToLoadMap.php";
		List<string> data = new List<string> {CurrentMapInfo?.MapId.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
			});
	}
	/// <summary>
	/// Tells the server the current map loaded. It stops without effect when there is no
	/// GameManager or the network is offline.
	/// </summary>
	public static IEnumerator AbleToLoad()
	{
		if (!GameManager.Instance)
			yield break;
		yield return GameManager.Instance.CheckInternetConnection(false);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			yield break;
		}
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_AbleToLoadMap.php";
		List<string> data = new List<string> {CurrentMapInfo?.MapId.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
			});
	}
	/// <summary>
	/// Records a like for the current map; when offline it returns to the main menu.
	/// </summary>
	public static IEnumerator AddLikesToMap()
	{
		if (!GameManager.Instance)
		{
			yield break;
		}
		yield return GameManager.Instance.CheckInternetConnection(true);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			ReturnToMainMenu("UNABLE_TO_CONNECT_TITLE", "UNABLE_TO_CONNECT_TEXT");
			yield break;
		}
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_UpdateLikesForMap.php";
		List<string> data = new List<string> {CurrentMapInfo?.MapId.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
			});
	}

	/// <summary>
	/// Records a dislike for the current map; when offline it returns to the main menu.
	/// </summary>
	public static IEnumerator AddDislikesToMap()
	{
		if (!GameManager.Instance)
		{
			yield break;
		}
		yield return GameManager.Instance.CheckInternetConnection(true);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			ReturnToMainMenu("UNABLE_TO_CONNECT_TITLE", "UNABLE_TO_CONNECT_TEXT");
			yield break;
		}
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_UpdateDislikesForLevel.php";
		List<string> data = new List<string> {CurrentMapInfo?.MapId.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
			});
	}

	/// <summary>
	/// Adds a clear to the current map. HasCompletedMap starts this as its own coroutine, so the
	/// voting window opens without waiting for it.
	/// </summary>
	public static IEnumerator AddClearsToMap()
	{
		if (!GameManager.Instance)
		{
			yield break;
		}
		yield return GameManager.Instance.CheckInternetConnection(true);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			yield break;
		}
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_UpdateAmountOfClearsForLevel.php";
		List<string> data = new List<string> {CurrentMapInfo?.MapId.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
				
			});
	}

	/// <summary>
	/// Adds a play to the current map. Unlike the other counters it has no GameManager null check,
	/// so GameManager.Instance must exist.
	/// </summary>
	public static IEnumerator AddPlaysToMap()
	{
		yield return GameManager.Instance.CheckInternetConnection(false);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			yield break;
		
		}
		//Script/values
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_UpdateAmountOfPlaysForLevel.php";
		List<string> data = new List<string> {CurrentMapInfo?.MapId.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
			});
	}

	/// <summary>
	/// Asks whether the player has completed the current map before voting. When offline it shows
	/// an error that returns to the main menu. A failed reply shows a vote error that leads back to
	/// the online list through GoBackToOnlineMaps, and success counts a clear and opens the voting
	/// window.
	/// </summary>
	public static IEnumerator HasCompletedMap()
	{
		//Manual internet check to view ALERT:
		yield return GameManager.Instance.CheckInternetConnection(true);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			GameManager.CreateErrorWindow(delegate
			{
				GameManager.Instance.ToggleMainMenu(true);
			}, "OFFLINE_NO_VOTE_ERROR_TEXT", "UNABLE_TO_CONNECT_TITLE", true, true);
			yield break;
		}

		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_HasCompletedMap.php";
		List<string> data = new List<string>();
		data.Add(CurrentMapInfo?.MapId.ToString());
		data.Add(RemoteId.ToString());
		data.Add(UniqueID);
		yield return SendWebRequest(url, data, null,
			delegate(bool success, string response)
			{
				webrequestResponse = response;
				webrequestWasSuccessful = success;
			});
		if (webrequestWasSuccessful == false)
		{
			GameManager.CreateErrorWindow(delegate
			{
				GameManager.Instance.StartCoroutine(GoBackToOnlineMaps());
			}, "MAP_COMPLETED_VOTE_ERROR_TEXT", "MAP_COMPLETED_VOTE_ERROR_TITLE", true, true);
		}
		else
		{
			GameManager.Instance.StartCoroutine(AddClearsToMap());
			VotingUIWindow.OpenWindow();
		}
		
	}

	/// <summary>
	/// Tears down the played map and rebuilds the online map list. It loads the main menu scene,
	/// resets the menu camera, staggers the animations, reconnects and signs in again with the
	/// loading screen kept open, then opens level selection. CurrentMapInfo is cleared only at the
	/// end, after the sign-in.
	/// </summary>
	public static IEnumerator GoBackToOnlineMaps()
	{
		GameManager.IsInMenu = false;
		//Do code that we do when we close a map.
		if (ObjectiveUI.ActiveUIWindow)
			ObjectiveUI.ActiveUIWindow.Close();
		LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTermTranslation("InGame/LOADING_MAIN_MENU"), false);
		if (GameManager.Instance.CanvasPanel == null)
			GameManager.Instance.CanvasPanel = GameObject.Instantiate(Resources.Load<DrawingCanvas>("UI/UIUtilities/DrawingCanvasLarge"));
		GameManager.Instance.CanvasPanel.transform.Find("Grid").gameObject.SetActive(false);
		yield return LevelEditorSaveLoad.LoadMainMenuScene(false, false);
		// Same camera position and size as ReturnToMainMenu.
		CameraMovement.Instance.SetCameraPosition(new Vector3(-3.0276f, -2.726f, -10f), true);
		Camera.main.orthographicSize = 5.5f;
		LoadingScreenUIWindow.ActiveUIWindow.SetProgress(0.6f);

		//Make the animations play at different times.
		foreach (UniqueIdentificationComponent component in UniqueIdentificationComponent.AllUniqueObjects)
		{
			AnimationHandler animationHandler = component.GetComponent<AnimationHandler>();
			if (animationHandler)
			{
				//Set to random time on anim
				animationHandler.SetRandomAnimStartTime();
			}
		}

		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayBackgroundMusic(false);
		}
		LoadingScreenUIWindow.ActiveUIWindow.SetProgress(0.9f);
		yield return GameManager.Instance.ConnectOnline(false);
		for (int i = 0; i < 15; i++)
		{
			yield return null;
		}
		// Passing false leaves the loading screen open when sign-in succeeds.
		yield return SigninPlayer(false);
		EditorLevelSelectionUIWindow.OpenWindow();
		GameManager.IsInMainMenu = true;
		GameManager.CurrentMode = CurrentState.MainMenu;
		CurrentMapInfo = null;
		yield return null;
	}

	/// <summary>
	/// CurrentMapInfo is cleared only after the like request finishes, because AddLikesToMap reads
	/// its MapId.
	/// </summary>
	public static IEnumerator LikeGameAndReturnToMenu()
	{
		yield return AddLikesToMap();
		CurrentMapInfo = null;
	}

	/// <summary>
	/// CurrentMapInfo is cleared only after the dislike request has read its MapId.
	/// </summary>
	public static IEnumerator DislikeGameAndReturnToMenu()
	{
		yield return AddDislikesToMap();
		CurrentMapInfo = null;
	}

	/// <summary>
	/// Fetches the same data as LoadRemoteLevel and hands field 1, still Base64 text, to
	/// OnlineMapDataSaveLoad together with info, without loading it. A null info sends an empty map
	/// id.
	/// </summary>
	public static IEnumerator DownloadRemoteLevel(MapInfo info)
	{
		yield return GameManager.Instance.CheckInternetConnection(true);
		if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
		{
			ReturnToMainMenu("UNABLE_TO_CONNECT_TITLE", "UNABLE_TO_CONNECT_TEXT");
			yield break;
		}
		bool webrequestWasSuccessful = false;
		string webrequestResponse = "";
		string url = "http://brilerio.example/HiddenPHPFiles/Secured_LevelDataCollector.php";
		List<string> additionalData = new List<string> {info?.MapId.ToString(), RemoteId.ToString(), UniqueID};
		yield return SendWebRequest(url, additionalData, null, delegate(bool success, string response)
		{
			webrequestResponse = response;
			webrequestWasSuccessful = success;
		});
		if (!webrequestWasSuccessful)
		{
			ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
			yield break;
		}
		
		string[] parsed_result = webrequestResponse.Split('\t');
		OnlineMapDataSaveLoad.SaveDownloadedLevel(parsed_result[1], info);
	}

	/// <summary>
	/// Builds the payload as a fixed three-part prefix, then each additionalData item as {item},
	/// then {version}; for example, data ["1","abc"] adds "{1}{abc}{2}". It encrypts the payload,
	/// posts it as "data" with additionalFields unencrypted, and reports through completeCLBK.
	/// </summary>
	private static IEnumerator SendWebRequest(string url, List<string> additionalData = null, Dictionary<string, string> additionalFields = null, UnityAction<bool, string> completeCLBK = null)
	{
		#region DATA ENCYRPTION
		string encrypt = "{SHARED_SECRET_PART_1}";
		encrypt += "{SHARED_SECRET_PART_2}";
		encrypt += "{SHARED_SECRET_PART_3}";
		if (additionalData != null)
			foreach (string data in additionalData)
		{
			encrypt += "{" + data + "}";
		}
		encrypt += "{" + CURRENT_DATABASE_VERSION + "}";

		byte[] key;
		using (SHA256 sha256 = SHA256.Create())
		{
			// Hashing gives a 32-byte key whatever the length of the input text.
			key = sha256.ComputeHash(Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
		}
		byte[] IV = ServerConnectionData.IVBytes;
		string cipher = StringCrypto.EncryptString(encrypt, key, IV);
		WWWForm form = new WWWForm();
		form.AddField("data", cipher);
		if (additionalFields != null)
			foreach (var data in additionalFields)
			{
				form.AddField(data.Key, data.Value);	
			}

		#endregion
		using UnityWebRequest www = UnityWebRequest.Post(url, form);
		www.SendWebRequest();
		
		// Progress is the average of download and upload progress; for example, upload 1.0 and
		// download 0.4 give 0.7. The update is skipped when ActiveUIWindow is null.
		while (www.isDone == false)
		{
			LoadingScreenUIWindow.ActiveUIWindow?.SetProgress( www.downloadProgress * 0.5f + www.uploadProgress * 0.5f);
			yield return null;
		}
		
		#region ERROR CHECKING

		// Only network errors stop here. An HTTP error status still reaches the check below and
		// fails unless its body starts with '0'.
		if (www.isNetworkError)
		{
			completeCLBK?.Invoke(false, www.error);
			yield break;
		}

		#endregion

		// Success means the body's first character is '0', and an empty body counts as failure.
		// The full text is passed either way, so callers can read status characters such as '6' or
		// '7'.
		completeCLBK?.Invoke((www.downloadHandler.text.Length > 0 && www.downloadHandler.text[0] == '0'), www.downloadHandler.text);
	}

	//CALLED FROM SELECTION	
	 public static void ReturnToMainMenu(string title, string errorMessage)
	{
		// Resets the camera, shows the loading window, switches to the main menu and queues the
		// error window, which ShowLoadingError holds back until the loading window is gone.
		CameraMovement.Instance.SetCameraPosition(new Vector3(-3.0276f, -2.726f, -10f), true);
		Camera.main.orthographicSize = 5.5f;
		LoadingScreenUIWindow.OpenWindow("LOADING_MAIN_MENU_TITLE", true);
		GameManager.Instance.ToggleMainMenu(true);
		GameManager.Instance.StartCoroutine(ShowLoadingError(title, errorMessage));
	}

	 /// <summary>
	 /// Polls once per frame while a loading window is active, then shows the error with an empty
	 /// callback, so it appears only once no loading window remains.
	 /// </summary>
	 public static IEnumerator ShowLoadingError(string title, string errorMessage)
	 {
		 while (LoadingScreenUIWindow.ActiveUIWindow)
		 {
			 yield return null;
		 }
		 GameManager.CreateErrorWindow(delegate {}, errorMessage, title, false, true);
	 }
}
