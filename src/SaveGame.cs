/*
 * Reads and writes game progress as a versioned binary file through JCloudDocument operations,
 * each polled once per frame inside a coroutine. TriggerSave queues a two-step sequence that
 * Update runs when no operation is in progress. Load first merges the stored data into
 * m_saveGameData through Resolve; then current settings are stored, boot settings applied once,
 * and Save writes the file unless a newer format was seen. m_state keeps operations from
 * overlapping and returns to Idle when one ends or through the error dialog's choices. Older
 * formats are upgraded one step at a time through a chain of converters.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class SaveGame : MonoBehaviour
{
	/// <summary>
	/// The live data that loads are merged into and that saves serialize.
	/// </summary>
	public SaveGameData m_saveGameData;

	enum State
	{
		Idle,
		Loading,
		Saving
	}
	/// <summary>
	/// Which coroutine is running; Save and Load refuse to start unless this is Idle.
	/// </summary>
	State m_state;
	enum WaitingState
	{
		Idle,
		TriggerLoad,
		TriggerSave
	}
	/// <summary>
	/// Progress of a queued TriggerSave: the load step first, then the store-and-write step.
	/// </summary>
	WaitingState m_waitingState;

	/// <summary>
	/// Set when the file's version is above 1.2.16345; it stops the sequence from writing. It is
	/// reset by each parse that passes the length checks.
	/// </summary>
	bool m_newerVersionDetected;
	bool m_shownNewerMessage;
	/// <summary>
	/// Set when the player cancels a retry; until a load succeeds, later load errors end silently
	/// instead of reopening the dialog.
	/// </summary>
	bool m_canceledRetryLoading;
	bool m_appliedSettingsOnBoot;
	string m_saveFile = "SaveGames/savegame.sav";

	public static SaveGame m_singleton = null;
	
	void Awake()
	{
		// The first instance to wake becomes the singleton; later ones leave it unchanged.
		if(m_singleton)
			return;
		m_singleton = this;
	}

	void Update()
	{
		switch(m_waitingState)
		{
			case WaitingState.TriggerLoad:
			{
				// The load waits for any running operation. Load sets m_state to Loading, so the
				// step that follows waits until the load coroutine or its error dialog ends.
				if(State.Idle == m_state)
				{
					Load();
					m_waitingState = WaitingState.TriggerSave;
				}
				break;
			}
			case WaitingState.TriggerSave:
			{
				if(State.Idle == m_state)
				{
					m_saveGameData.StoreLastLevelLoaded();
					m_saveGameData.StoreLastVehicleUsed();
					m_saveGameData.StoreLangauge();
					m_saveGameData.StoreMPH();
					m_saveGameData.StoreSoundOn();
					// Boot settings are applied only on the first completed sequence.
					if(!m_appliedSettingsOnBoot)
						ApplySettingsOnBoot();
					if(!m_newerVersionDetected)
						Save();
					m_waitingState = WaitingState.Idle;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Once the save has first been read, its language (also on the speech shown) and sound setting take effect.
	/// </summary>
	void ApplySettingsOnBoot()
	{
		m_appliedSettingsOnBoot = true;
		string language = m_saveGameData.GetLanguage();
		// The language is switched only when the stored value isn't "N"; Enum.Parse throws if the
		// stored name is not a LanguageCode member.
		if("N" != language)
		{
			Analytics.SwitchLanguage(true, language);
			Language.SwitchLanguage((LanguageCode)System.Enum.Parse(typeof(LanguageCode), language));
			foreach(DirectorSpeech speech in FindObjectsOfType(typeof(DirectorSpeech)))
				speech.Relocalize();
		}
		// Mute is on exactly when the stored sound setting is off; the loading screen's unlock
		// bonus is then refreshed.
		SoundSystem.m_singleton.SetMute(!m_saveGameData.GetSoundOn());
		LoadingScreen.m_singleton.UpdateUnlockBonus();
	}

	/// <summary>
	/// The level name is stored on every call. A sequence is queued only when none is pending and
	/// either force is set or the data is dirty.
	/// </summary>
	public void TriggerSave(bool force, string lastLevelLoaded)
	{
		m_saveGameData.StoreLastLevelLoaded(lastLevelLoaded);
		
		if(WaitingState.Idle == m_waitingState)
		{
			if(force || m_saveGameData.IsDirty())
				m_waitingState = WaitingState.TriggerLoad;
		}
	}

	public void Save()
	{
		if(State.Idle != m_state)
		{
			Debug.LogError("Trying to save while state is " + m_state);
			return;
		}

		// Marked Saving before the coroutine starts, so a second call in the same frame is
		// refused.
		m_state = State.Saving;

		StartCoroutine(AsyncSave());
	}

	public void Load()
	{
		if(State.Idle != m_state)
		{
			Debug.LogError("Trying to load while state is " + m_state);
			return;
		}

		m_state = State.Loading;

		StartCoroutine(AsyncLoad());
	}

	/// <summary>
	/// Alert choice: restarts the load coroutine while m_state stays Loading.
	/// </summary>
	void RetryLoading()
	{
		StartCoroutine(AsyncLoad());
	}

	/// <summary>
	/// Alert choice: ends loading and silences the dialog for further load errors.
	/// </summary>
	void CancelLoading()
	{
		m_state = State.Idle;
		m_canceledRetryLoading = true;
	}

	/// <summary>
	/// Passed to the alert as its last callback; ends loading without setting the cancel flag, so
	/// later errors still show the dialog.
	/// </summary>
	void BackedOutLoading()
	{
		m_state = State.Idle;
	}

	/// <summary>
	/// While the dialog is up, m_state stays Loading, so a queued sequence waits until the player
	/// chooses.
	/// </summary>
	void LoadingError()
	{
		if(!m_canceledRetryLoading)
		{
			AlertManager.m_singleton.Add(Language.Get("ERROR_TITLE"), Language.Get("LOADING_ERROR"), new string[] {Language.Get("ERROR_DISMISS"), Language.Get("WIN_TWEET_CANCEL")}, new System.Action[] {RetryLoading, CancelLoading}, BackedOutLoading);
		}
		else
			m_state = State.Idle;
	}

	IEnumerator AsyncLoad()
	{
		JCloudDocumentOperation asyncOperation = JCloudDocument.FileExists(m_saveFile);
		while(!asyncOperation.finished)
			yield return null;
		if(!asyncOperation.success)
		{
			Debug.LogWarning("Failed to check save game file existance! " + asyncOperation.error);
			LoadingError();
			yield break;
		}

		bool exists = (bool) asyncOperation.result;
		// A missing file is not an error: loading ends with the data unchanged.
		if(!exists)
		{
			m_state = State.Idle;
			yield break;
		}

		// Conflicting versions are checked only when cloud documents are available. NotAvailable
		// or NotSupported from that check falls back to a plain read instead of failing.
		bool iCloudAvailable = JCloudDocument.PollCloudDocumentAvailability();
		if(iCloudAvailable)
		{
			asyncOperation = JCloudDocument.FileHasConflictVersions(m_saveFile);
			while(!asyncOperation.finished)
				yield return null;
			if( (JCloudDocumentError.NotAvailable == asyncOperation.error) ||
				(JCloudDocumentError.NotSupported == asyncOperation.error))
			{
				Debug.Log("AsyncLoad() FileHasConflictVersions returned " + asyncOperation.error);
				iCloudAvailable = false;
			}
			else if(!asyncOperation.success)
			{
				Debug.LogWarning("Failed FileHasConflictVersions! " + asyncOperation.error);
				LoadingError();
				yield break;
			}
		}

		// A plain read happens when cloud documents are unavailable or there are no conflicts.
		// Because || short-circuits, result is cast to the conflict flag only when the conflict
		// check actually ran.
		if( !iCloudAvailable ||
			!((bool)asyncOperation.result))
		{
			asyncOperation = JCloudDocument.FileReadAllBytes(m_saveFile);
			while(!asyncOperation.finished)
				yield return null;
			if(!asyncOperation.success)
			{
				Debug.LogWarning("Failed to FileReadAllBytes! " + asyncOperation.error);
				LoadingError();
				yield break;
			}
			byte[] gameBytes = asyncOperation.result as byte[];
			SaveGameData saveGameData = CreateSaveGameFromBytes(gameBytes);
			if(null == saveGameData)
			{
				Debug.LogWarning("Failed to create save game!");
				LoadingError();
				yield break;
			}
			m_saveGameData.Resolve(saveGameData);
			m_state = State.Idle;
			m_canceledRetryLoading = false;
		}
		else
		{
			// Every version is read and passed to Resolve, and the one with the highest
			// m_totalCredits is picked as the survivor. Only a strictly larger value replaces the
			// choice, so credits 120, 300, 300 pick the second version.
			asyncOperation = JCloudDocument.FileFetchAllVersions(m_saveFile);
			while(!asyncOperation.finished)
				yield return null;
			if(!asyncOperation.success)
			{
				Debug.LogWarning("Failed FileFetchAllVersions!");
				LoadingError();
				yield break;
			}
			JCloudDocumentVersions versions = (JCloudDocumentVersions) asyncOperation.result;
			byte[] mostAdvancedVersionIdentifier = null;
			// Starting at -1 lets a version with zero credits still be chosen; with no versions
			// the identifier stays null and loading fails.
			int mostAdvancedVersionProgress = -1;
			foreach(JCloudDocumentVersionMetadata metadata in versions.versionsMetadata)
			{
				asyncOperation = JCloudDocument.FileReadVersionBytes(m_saveFile, metadata.uniqueIdentifier);
				while(!asyncOperation.finished)
					yield return null;
				if(!asyncOperation.success)
				{
					Debug.LogWarning("Failed FileReadVersionBytes!");
					LoadingError();
					yield break;
				}
				byte[] gameBytes = asyncOperation.result as byte[];
				SaveGameData saveGameData = CreateSaveGameFromBytes(gameBytes);
				if(null == saveGameData)
				{
					Debug.LogWarning("Failed to create save game while resolving conflict!");
					LoadingError();
					yield break;
				}
				m_saveGameData.Resolve(saveGameData);
				int versionProgress = saveGameData.m_totalCredits;
				if(versionProgress > mostAdvancedVersionProgress)
				{
					mostAdvancedVersionProgress = versionProgress;
					mostAdvancedVersionIdentifier = metadata.uniqueIdentifier;
				}
			}
			if(null == mostAdvancedVersionIdentifier)
			{
				Debug.LogWarning("Failed to find any versions when resolving conflict!");
				LoadingError();
				yield break;
			}
			// Picking only marks which stored version remains; m_saveGameData has already received
			// every version through Resolve.
			asyncOperation = JCloudDocument.FilePickVersion(m_saveFile, mostAdvancedVersionIdentifier, versions.versionsHash);
			while(!asyncOperation.finished)
				yield return null;
			if(!asyncOperation.success)
			{
				Debug.LogWarning("Failed to find FilePickVersion!");
				LoadingError();
				yield break;
			}
			m_state = State.Idle;
			m_canceledRetryLoading = false;
		}
	}

	/// <summary>
	/// Each converter lifts data one format forward with UpdateFrom and passes it to the next,
	/// ending at SaveGameData. A failed step logs and returns null, which the whole chain then
	/// returns. A 1.1.15474 file, for example, passes through 15589, 15770, 15834 and 15914 before
	/// becoming current.
	/// </summary>
	SaveGameData Update15914ToCurrent(SaveGame_1_2_15914 saveGame_1_2_15914)
	{
		SaveGameData saveGameData = new SaveGameData();
		if(!saveGameData.UpdateFrom(saveGame_1_2_15914))
		{
			Debug.LogError("Error updating from saveGame_1_2_15914!");
			return null;
		}
		return saveGameData;
	}

	SaveGameData Update15834ToCurrent(SaveGame_1_2_15834 saveGame_1_2_15834)
	{
		SaveGame_1_2_15914 saveGame_1_2_15914 = new SaveGame_1_2_15914();
		if(!saveGame_1_2_15914.UpdateFrom(saveGame_1_2_15834))
		{
			Debug.LogError("Error updating from saveGame_1_2_15834!");
			return null;
		}
		return Update15914ToCurrent(saveGame_1_2_15914);
	}

	SaveGameData Update15770ToCurrent(SaveGame_1_2_15770 saveGame_1_2_15770)
	{
		SaveGame_1_2_15834 saveGame_1_2_15834 = new SaveGame_1_2_15834();
		if(!saveGame_1_2_15834.UpdateFrom(saveGame_1_2_15770))
		{
			Debug.LogError("Error updating from saveGame_1_2_15770!");
			return null;
		}
		return Update15834ToCurrent(saveGame_1_2_15834);
	}

	SaveGameData Update15589ToCurrent(SaveGame_1_1_15589 saveGame_1_1_15589)
	{
		SaveGame_1_2_15770 saveGame_1_2_15770 = new SaveGame_1_2_15770();
		if(!saveGame_1_2_15770.UpdateFrom(saveGame_1_1_15589))
		{
			Debug.LogError("Error updating from saveGame_1_1_15589!");
			return null;
		}
		return Update15770ToCurrent(saveGame_1_2_15770);
	}

	SaveGameData Update15474ToCurrent(SaveGame_1_1_15474 saveGame_1_1_15474)
	{
		SaveGame_1_1_15589 saveGame_1_1_15589 = new SaveGame_1_1_15589();
		if(!saveGame_1_1_15589.UpdateFrom(saveGame_1_1_15474))
		{
			Debug.LogError("Error updating from saveGame_1_1_15474!");
			return null;
		}
		return Update15589ToCurrent(saveGame_1_1_15589);
	}

	SaveGameData Update15313ToCurrent(SaveGame_1_1_15313 saveGame_1_1_15313)
	{
		SaveGame_1_1_15474 saveGame_1_1_15474 = new SaveGame_1_1_15474();
		if(!saveGame_1_1_15474.UpdateFrom(saveGame_1_1_15313))
		{
			Debug.LogError("Error updating from saveGame_1_1_15313!");
			return null;
		}
		return Update15474ToCurrent(saveGame_1_1_15474);
	}

	SaveGameData Update14443ToCurrent(SaveGame_0_0_14443 saveGame_0_0_14443)
	{
		SaveGame_1_1_15313 saveGame_1_1_15313 = new SaveGame_1_1_15313();
		if(!saveGame_1_1_15313.UpdateFrom(saveGame_0_0_14443))
		{
			Debug.LogError("Error updating from saveGame_0_0_14443!");
			return null;
		}
		return Update15313ToCurrent(saveGame_1_1_15313);
	}

	SaveGameData Update14139ToCurrent(SaveGame_0_0_14139 saveGame_0_0_14139)
	{
		SaveGame_0_0_14443 saveGame_0_0_14443 = new SaveGame_0_0_14443();
		if(!saveGame_0_0_14443.UpdateFrom(saveGame_0_0_14139))
		{
			Debug.LogError("Error updating from saveGame_0_0_14139!");
			return null;
		}
		return Update14443ToCurrent(saveGame_0_0_14443);
	}

	SaveGameData Update13856ToCurrent(SaveGame_0_0_13856 saveGame_0_0_13856)
	{
		SaveGame_0_0_14139 saveGame_0_0_14139 = new SaveGame_0_0_14139();
		saveGame_0_0_14139.UpdateFrom(saveGame_0_0_13856);
		return Update14139ToCurrent(saveGame_0_0_14139);
	}

	/// <summary>
	/// Returns null for null, empty or truncated input, for a newer or unknown version, or when
	/// loading or upgrading fails; AsyncLoad treats null as a loading error.
	/// </summary>
	SaveGameData CreateSaveGameFromBytes(byte[] gameBytes)
	{
		if(null == gameBytes)
		{
			Debug.LogWarning("Save game has no bytes!");
			return null;
		}
		if(0 == gameBytes.Length)
		{
			Debug.LogWarning("Save game file empty!");
			return null;
		}
		
		// The header is three Int32 values (major, minor, build), 12 bytes, read by BinaryReader
		// in little-endian order.
		if(gameBytes.Length < 3 * sizeof(int))
		{
			Debug.LogWarning("Save game file too short!");
			return null;
		}
		
		MemoryStream stream = new MemoryStream(gameBytes);
		BinaryReader reader = new BinaryReader(stream);
		int major = reader.ReadInt32();
		int minor = reader.ReadInt32();
		int build = reader.ReadInt32();

		m_newerVersionDetected = false;
		// Anything after 1.2.16345 counts as newer: 2.0.0 by major, 1.3.0 by minor, 1.2.16346 by
		// build.
		if( (1 < major) ||
			( (1 == major) && (2 < minor) ) ||
			( (1 == major) && (2 == minor) && (16345 < build) ) )
		{
			Debug.LogWarning("Newer save game version found!");
			if(!m_shownNewerMessage)
			{
				m_shownNewerMessage = true;
				Utils.ShowErrorMessage("SAVE_NEWERVERSION", null);
			}
			m_newerVersionDetected = true;
			return null;
		}

		// Build 16345 is the current format and loads directly; every other known build has its
		// own reader and is upgraded. An unknown build or an unknown major.minor pair logs an
		// error and returns null.
		if( (1 == major) && (2 == minor) )
		{
			if(16345 == build)
			{
				SaveGameData loadingData = SaveGameData.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_1_2_16345!");
					return null;
				}
				return loadingData;
			}
			else if(15914 == build)
			{
				SaveGame_1_2_15914 loadingData = SaveGame_1_2_15914.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_1_2_15914!");
					return null;
				}
				return Update15914ToCurrent(loadingData);
			}
			else if(15834 == build)
			{
				SaveGame_1_2_15834 loadingData = SaveGame_1_2_15834.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_1_2_15834!");
					return null;
				}
				return Update15834ToCurrent(loadingData);
			}
			else if(15770 == build)
			{
				SaveGame_1_2_15770 loadingData = SaveGame_1_2_15770.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_1_2_15770!");
					return null;
				}
				return Update15770ToCurrent(loadingData);
			}
			Debug.LogError("Invalid version found when loading save game!");
			return null;
		}
		else if( (1 == major) && (1 == minor) )
		{
			if(15589 == build)
			{
				SaveGame_1_1_15589 loadingData = SaveGame_1_1_15589.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_1_1_15589!");
					return null;
				}
				return Update15589ToCurrent(loadingData);
			}
			else if(15474 == build)
			{
				SaveGame_1_1_15474 loadingData = SaveGame_1_1_15474.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_1_1_15474!");
					return null;
				}
				return Update15474ToCurrent(loadingData);
			}
			else if(15313 == build)
			{
				SaveGame_1_1_15313 loadingData = SaveGame_1_1_15313.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_1_1_15313!");
					return null;
				}
				return Update15313ToCurrent(loadingData);
			}
			Debug.LogError("Invalid version found when loading save game!");
			return null;
		}
		else if( (0 == major) && (0 == minor) )
		{
			if(14443 == build)
			{
				SaveGame_0_0_14443 loadingData = SaveGame_0_0_14443.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_0_0_14443!");
					return null;
				}
				return Update14443ToCurrent(loadingData);
			}
			else if(14139 == build)
			{
				SaveGame_0_0_14139 loadingData = SaveGame_0_0_14139.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_0_0_14139!");
					return null;
				}
				return Update14139ToCurrent(loadingData);
			}
			else if(13856 == build)
			{
				SaveGame_0_0_13856 loadingData = SaveGame_0_0_13856.Load(reader);
				if(null == loadingData)
				{
					Debug.LogError("Error loading SaveGame_0_0_13856!");
					return null;
				}
				return Update13856ToCurrent(loadingData);
			}
			Debug.LogError("Invalid version found when loading save game!");
			return null;
		}
		Debug.LogError("Invalid version found when loading save game!");
		return null;
	}

	IEnumerator AsyncSave()
	{
		// The data is serialized before the first yield, so it reflects m_saveGameData when Save
		// was called. The SaveGames directory is created if it is missing.
		MemoryStream dataStream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(dataStream);
		m_saveGameData.Save(writer);

		JCloudDocumentOperation asyncOperation = JCloudDocument.DirectoryExists("SaveGames");
		while(!asyncOperation.finished)
			yield return null;
		if(!asyncOperation.success)
		{
			Debug.LogWarning("AsyncSave() Failed to check if directory exists!");
			// Save failures end with m_state Idle, without a dialog or retry.
			m_state = State.Idle;
			yield break;
		}
		bool exists = (bool) asyncOperation.result;
		if(!exists)
		{
			asyncOperation = JCloudDocument.DirectoryCreate("SaveGames");
			while(!asyncOperation.finished)
				yield return null;
			if(!asyncOperation.success)
			{
				Debug.LogWarning("AsyncSave() Failed to create directory!");
				m_state = State.Idle;
				yield break;
			}
		}

		asyncOperation = JCloudDocument.FileWriteAllBytes(m_saveFile, dataStream.GetBuffer());
		while(!asyncOperation.finished)
			yield return null;
		// A failed write is only logged; the state still returns to Idle.
		if(!asyncOperation.success)
			Debug.LogWarning("AsyncSave() Failed to FileWriteAllBytes " + asyncOperation.error);
		
		m_state = State.Idle;
	}

	/// <summary>
	/// False while a load error dialog is open, since m_state stays Loading then.
	/// </summary>
	public bool IsIdle()
	{
		return (State.Idle == m_state);
	}
}
