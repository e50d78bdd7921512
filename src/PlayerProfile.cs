using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This profile implements a set of player preferences that should remain fixed in the event of either:
/// - a player logging out and back in as the same user (even if they do so by relaunching the app);
/// - a player logging out and back in as a different user.
/// Putting this stuff on a separate key for each valid profile id means that they can keep track of their own personal
/// preferences without anyone else messing with them.
///
/// It also holds things like reward access level and equipped rewards.
///
/// We use it also for current curriculum selection with respect to "Last Requested Room Type/Name" - and which allows
/// us to persist those settings between sessions, so that, for example, whichever curriculum was last selected will be
/// used for a new game room the next time the directors log in (rather than using the default).
/// </summary>
public class PlayerProfile : MonoBehaviour
{
    /// <summary>
    /// Cached copy of the id that every per-profile key is suffixed with; getters and setters below
    /// read this field directly, so it must be loaded before any of them run.
    /// </summary>
    private int authenticatedProfileId;
    private bool rememberMeOnThisDevice;

    public int RewardsAccessLevel;
    public List<string> EquippedRewards;
    public IDictionary<string, string> OwnedRewards;

    public float TokenBalance;

    private void Awake()
    {
        // Loaded in Awake so per-profile properties work before anything reads
        // AuthenticatedProfileId; 0 means no stored login.
        authenticatedProfileId = PlayerPrefs.GetInt("TF_AuthenticatedProfileId", 0);
    }

    /// <summary>
    /// On quit, either wipes everything stored for the current profile plus the login-screen keys,
    /// or flushes all preferences to disk when the player asked to be remembered.
    /// </summary>
    private void OnApplicationQuit()
    {
        // Any exception from PlayerPrefs is logged rather than allowed to escape during shutdown.
        try
        {
            // Careful.
            if (!RememberMeOnThisDevice)
            {
                Debug.Log("Deleting player profile");

                // Remove all the user's preferences from the PlayerPrefs.
                PlayerPrefs.DeleteKey("TF_ProfileId " + authenticatedProfileId);
                // Every key deleted here is built as prefix, one space, then the profile id, so it
                // must match the exact spelling and case used by the matching property, for
                // example "TF_ProfileId 42".
                PlayerPrefs.DeleteKey("TF_ProfileTypeId " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_UserName " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_FirstName " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LastName " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_EmailAddress " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_GameName " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_AccountLocked " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_Gender " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_CurriculumPackRights " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_RewardsAccessLevel " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_EquippedRewards " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_OwnedRewards " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_TokenBalance " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_SubjectId " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LevelId " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_TopicId " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_PackId " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_SkillIds " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_SelectedPreset " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_SelectedSuit " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_PowerUpSlotLeft " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_PowerUpSlotRight " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_ControlScheme " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_InvertedMouseLook " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_MusicVolume " + authenticatedProfileId);
                // Deleting a key that is already gone does nothing, so repeating these five keys
                // has no further effect.
                PlayerPrefs.DeleteKey("TF_SubjectId " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LevelId " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_TopicId " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_PackId " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_SkillIds " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_EnableDirectConnect " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LastRequestedRoomType " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LastRequestedRoomName " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_lastRequestedRoomDuration " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_lastRequestedMeltdownDuration " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_lastRequestedTowerStormDuration " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_lastRequestedVelocityDuration " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_lastRequestedRoomThreshold " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_lastRequestedRoomPassword " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_lastRequestedRoomMaxPlayers " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LastRequestedRoomPlayerThreshold " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LastRequestedMeltdownPlayerThreshold " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LastRequestedTowerStormPlayerThreshold " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LastRequestedVelocityPlayerThreshold " + authenticatedProfileId);
                PlayerPrefs.DeleteKey("TF_LastRequestedRoomMode " + authenticatedProfileId);

                // Delete last authenticated stuff
                PlayerPrefs.DeleteKey("TF_LastAuthenticatedUserName");
                // These three keys are global rather than per profile, so clearing them also
                // clears what the login screen would prefill.
                PlayerPrefs.DeleteKey("TF_LastAuthenticatedPassword");
                // Removing the stored id means the next Awake reads 0 and resolves per-profile
                // keys against profile 0.
                PlayerPrefs.DeleteKey("TF_AuthenticatedProfileId");
                // Boom! That profile is gone, man.
            }
            else
            {
                // Only this branch calls PlayerPrefs.Save; the deletion branch relies on Unity
                // writing prefs when the application quits.
                Debug.Log("Saving player prefs");

                // Save the preferences if the player chose to remember them on this device.
                PlayerPrefs.Save();
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// The Profile Id of the player who is currently logged in.
    /// </summary>
    public int AuthenticatedProfileId
    {
        // Re-reads the stored id on every access and refreshes the cached field, so a change made
        // directly in PlayerPrefs is picked up here.
        get
        {
            authenticatedProfileId = PlayerPrefs.GetInt("TF_AuthenticatedProfileId", 0);
            return authenticatedProfileId;
        }
        set
        {
            // Updating the field first makes every per-profile property switch to the new user's
            // keys immediately.
            authenticatedProfileId = value;
            PlayerPrefs.SetInt("TF_AuthenticatedProfileId", authenticatedProfileId);
        }
    }

    // These are used only on the login screen, so we don't qualify them by AuthenticatedProfileId.
    public string LastAuthenticatedUserName
    {
        // Stored through PlayerPrefsX's encrypted-string helpers and not suffixed with a profile
        // id, so one value is shared by every profile on the device.
        get { return PlayerPrefsX.GetEncryptedString("TF_LastAuthenticatedUserName", String.Empty); }
        set { PlayerPrefsX.SetEncryptedString("TF_LastAuthenticatedUserName", value); }
    }

    public string LastAuthenticatedPassword
    {
        get { return PlayerPrefsX.GetEncryptedString("TF_LastAuthenticatedPassword", String.Empty); }
        set { PlayerPrefsX.SetEncryptedString("TF_LastAuthenticatedPassword", value); }
    }

    /// <summary>
    /// Whether or not the player opted to save their profile preferences in the PlayerPrefs.
    /// </summary>
    public bool RememberMeOnThisDevice
    {
        get
        {
            // Read from a global key, so the choice applies to whoever is logged in on this
            // device, and OnApplicationQuit sees the latest stored value.
            rememberMeOnThisDevice = PlayerPrefsX.GetBool("TF_RememberMeOnThisDevice", false);
            return rememberMeOnThisDevice;
        }
        set
        {
            rememberMeOnThisDevice = value;
            PlayerPrefsX.SetBool("TF_RememberMeOnThisDevice", rememberMeOnThisDevice);
        }
    }

    /// <summary>
    /// The player's unique profile ID.
    /// </summary>
    public int ProfileId
    {
        // Returns 0 when nothing is stored for the current authenticated id.
        get { return PlayerPrefs.GetInt("TF_ProfileId " + authenticatedProfileId, 0); }
        set { PlayerPrefs.SetInt("TF_ProfileId " + authenticatedProfileId, value); }
    }

    /// <summary>
    /// The player's profile type.
    /// </summary>
    public int ProfileTypeId
    {
        get { return PlayerPrefs.GetInt("TF_ProfileTypeId " + authenticatedProfileId, 0); }
        set { PlayerPrefs.SetInt("TF_ProfileTypeId " + authenticatedProfileId, value); }
    }

    public string FirstName
    {
        get { return PlayerPrefs.GetString("TF_FirstName " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_FirstName " + authenticatedProfileId, value); }
    }

    public string LastName
    {
        get { return PlayerPrefs.GetString("TF_LastName " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_LastName " + authenticatedProfileId, value); }
    }

    public string EmailAddress
    {
        get { return PlayerPrefs.GetString("TF_EmailAddress " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_EmailAddress " + authenticatedProfileId, value); }
    }

    /// <summary>
    /// The user's nickname, if they have one.
    /// </summary>
    public string GameName
    {
        get { return PlayerPrefs.GetString("TF_GameName " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_GameName " + authenticatedProfileId, value); }
    }

    public bool EnableDirectConnect
    {
        get { return PlayerPrefsX.GetBool("TF_EnableDirectConnect " + authenticatedProfileId, false); }
        set { PlayerPrefsX.SetBool("TF_EnableDirectConnect " + authenticatedProfileId, value); }
    }

    /// <summary>
    /// Either "M" or "F".
    /// </summary>
    public string Gender
    {
        get { return PlayerPrefs.GetString("TF_Gender " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_Gender " + authenticatedProfileId, value); }
    }

    /// <summary>
    /// The name of the portrait preset that the student has equipped.
    /// </summary>
    public string Portrait
    {
        // Defaults to "Preset01" when the current profile has never stored a portrait.
        get { return PlayerPrefs.GetString("TF_SelectedPreset " + authenticatedProfileId, "Preset01"); }
        set { PlayerPrefs.SetString("TF_SelectedPreset " + authenticatedProfileId, value); }
    }

    /// <summary>
    /// The name of the suit that the student has equipped.
    /// </summary>
    public string Suit
    {
        // Defaults to the classic male suit when the current profile has never stored one.
        get { return PlayerPrefs.GetString("TF_SelectedSuit " + authenticatedProfileId, "Spacesuit_Male_Classic"); }
        set { PlayerPrefs.SetString("TF_SelectedSuit " + authenticatedProfileId, value); }
    }

    public string PowerUpSlotLeft
    {
        get { return PlayerPrefs.GetString("TF_PowerUpSlotLeft " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_PowerUpSlotLeft " + authenticatedProfileId, value); }
    }

    public string PowerUpSlotRight
    {
        get { return PlayerPrefs.GetString("TF_PowerUpSlotRight " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_PowerUpSlotRight " + authenticatedProfileId, value); }
    }

    public float MusicVolume
    {
        // Defaults to 0.5 when the current profile has no stored volume.
        get { return PlayerPrefs.GetFloat("TF_MusicVolume " + authenticatedProfileId, 0.5f); }
        set
        {
            PlayerPrefs.SetFloat("TF_MusicVolume " + authenticatedProfileId, value);
            // Also written to a global key, so a volume exists even before any profile id is
            // known.
            PlayerPrefs.SetFloat("TF_MostRecentMusicVolume", value); // Primarily for the login screen.
        }
    }

    public string ControlScheme
    {
        get
        {
            const string defaultScheme = "MouseAndKeyboard";
            return PlayerPrefs.GetString("TF_ControlScheme " + authenticatedProfileId, defaultScheme);
        }
        set { PlayerPrefs.SetString("TF_ControlScheme " + authenticatedProfileId, value); }
    }

    public int InvertedMouseLook
    {
        // With no default given, Unity returns 0 when the key is missing.
        get { return PlayerPrefs.GetInt("TF_InvertedMouseLook " + authenticatedProfileId); }
        set { PlayerPrefs.SetInt("TF_InvertedMouseLook " + authenticatedProfileId, value); }
    }

    public string SubjectId
    {
        get { return PlayerPrefs.GetString("TF_SubjectId " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_SubjectId " + authenticatedProfileId, value); }
    }

    public string LevelId
    {
        get { return PlayerPrefs.GetString("TF_LevelId " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_LevelId " + authenticatedProfileId, value); }
    }

    public int TopicId
    {
        // Returns 0 when the key is missing, the same as the other int getters without a default.
        get { return PlayerPrefs.GetInt("TF_TopicId " + authenticatedProfileId); }
        set { PlayerPrefs.SetInt("TF_TopicId " + authenticatedProfileId, value); }
    }

    public int PackId
    {
        get { return PlayerPrefs.GetInt("TF_PackId " + authenticatedProfileId); }
        set { PlayerPrefs.SetInt("TF_PackId " + authenticatedProfileId, value); }
    }

    public int[] SkillIds
    {
        get { return PlayerPrefsX.GetIntArray("TF_SkillIds " + authenticatedProfileId); }
        set { PlayerPrefsX.SetIntArray("TF_SkillIds " + authenticatedProfileId, value); }
    }

    /// <summary>
    /// This key is not in the deletion list in OnApplicationQuit, so it survives quit even when the
    /// player is not remembered.
    /// </summary>
    public string LastCurriculumSet
    {
        get
        {
            // Placeholder text containing rich-text italics, shown until a curriculum has been
            // set.
            const string defaultplaceholderText = "Curriculum: not set <i>(each student chooses their own)</i>";
            return PlayerPrefs.GetString("TF_LastCurriculumSet " + authenticatedProfileId, defaultplaceholderText);
        }
        set
        {
            PlayerPrefs.SetString("TF_LastCurriculumSet " + authenticatedProfileId, value);
        }
    }

    public string LastRequestedRoomType
    {
        get { return PlayerPrefs.GetString("TF_LastRequestedRoomType " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_LastRequestedRoomType " + authenticatedProfileId, value); }
    }

    public string LastRequestedRoomMode
    {
        get { return PlayerPrefs.GetString("TF_LastRequestedRoomMode " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_LastRequestedRoomMode " + authenticatedProfileId, value); }
    }

    public string LastRequestedRoomName
    {
        get { return PlayerPrefs.GetString("TF_LastRequestedRoomName " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_LastRequestedRoomName " + authenticatedProfileId, value); }
    }

    public string LastRequestedMeltdownDuration
    {
        get { return PlayerPrefs.GetString("TF_lastRequestedMeltdownDuration " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_lastRequestedMeltdownDuration " + authenticatedProfileId, value); }
    }

    public string LastRequestedTowerStormDuration
    {
        get { return PlayerPrefs.GetString("TF_lastRequestedTowerStormDuration " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_lastRequestedTowerStormDuration " + authenticatedProfileId, value); }
    }

    public string LastRequestedVelocityDuration
    {
        get { return PlayerPrefs.GetString("TF_lastRequestedVelocityDuration " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_lastRequestedVelocityDuration " + authenticatedProfileId, value); }
    }

    public string LastRequestedRoomPassword
    {
        get { return PlayerPrefs.GetString("TF_lastRequestedRoomPassword " + authenticatedProfileId, String.Empty); }
        set { PlayerPrefs.SetString("TF_lastRequestedRoomPassword " + authenticatedProfileId, value); }
    }

    public string LastRequestedRoomMaxPlayers
    {
        // Stored as strings; the default maximum is "16" players.
        get { return PlayerPrefs.GetString("TF_lastRequestedRoomMaxPlayers " + authenticatedProfileId, "16"); }
        set { PlayerPrefs.SetString("TF_lastRequestedRoomMaxPlayers " + authenticatedProfileId, value); }
    }

    public string LastRequestedMeltdownPlayerThreshold
    {
        // Each mission's player threshold defaults to "1" when unset.
        get { return PlayerPrefs.GetString("TF_LastRequestedMeltdownPlayerThreshold " + authenticatedProfileId, "1"); }
        set { PlayerPrefs.SetString("TF_LastRequestedMeltdownPlayerThreshold " + authenticatedProfileId, value); }
    }

    public string LastRequestedTowerStormPlayerThreshold
    {
        get { return PlayerPrefs.GetString("TF_LastRequestedTowerStormPlayerThreshold " + authenticatedProfileId, "1"); }
        set { PlayerPrefs.SetString("TF_LastRequestedTowerStormPlayerThreshold " + authenticatedProfileId, value); }
    }

    public string LastRequestedVelocityPlayerThreshold
    {
        get { return PlayerPrefs.GetString("TF_LastRequestedVelocityPlayerThreshold " + authenticatedProfileId, "1"); }
        set { PlayerPrefs.SetString("TF_LastRequestedVelocityPlayerThreshold " + authenticatedProfileId, value); }
    }

    // This one is the odd one out - it isn't strictly a profile thing, but the room name can be
    // reused within a session, so we don't want to force the user to type in a totally new name
    // each time they reload. We do the profile ID thing to make sure that it can't possibly
    // interact with another profile on the same device.
    public Dictionary<int, string> CreatedGameRoomNamesByPort
    {
        get
        {
            // Each entry is "port name", for example "1234 Awesome Music Room" becomes key 1234
            // with value "Awesome Music Room"; int.Parse throws on a non-numeric port and
            // ToDictionary throws on a duplicate port.
            string[] portBoundNames = PlayerPrefsX.GetStringArray("TF_createdGameRoomNamesByPort " + authenticatedProfileId);
            return portBoundNames
                .Select(portBoundName => portBoundName.Split(2))
                .ToDictionary(portBoundName => int.Parse(portBoundName[0]), portBoundName => portBoundName[1]);
        }
        set
        {
            // We encode the port number and the game room name together like this: "1234 Awesome Music Room"
            string[] portBoundNames = value.Select(portBoundName => (portBoundName.Key + " " + portBoundName.Value)).ToArray();
            PlayerPrefsX.SetStringArray("TF_createdGameRoomNamesByPort " + authenticatedProfileId, portBoundNames);
        }
    }

    public IEnumerable<MatchDescription> RelevantMatchDescriptions
    {
        get
        {
            // Entries that fail to parse come back as null rather than being skipped, so callers
            // must allow for null items.
            string[] formattedDescriptions = PlayerPrefsX.GetStringArray("TF_RelevantMatchDescriptions " + authenticatedProfileId);
            return formattedDescriptions.
                Select(formattedDescription => { MatchDescription d; return MatchDescription.TryParse(formattedDescription, out d) ? d : null; });
        }
        set
        {
            // Written with the "PP" format so the getter's TryParse can read the entries back.
            PlayerPrefsX.SetStringArray("TF_RelevantMatchDescriptions " + authenticatedProfileId,
                value.Select(description => description.ToString("PP")).ToArray());
        }
    }

    private bool isGuestAccount;
    public bool IsGuestAccount 
    {
        get
        {
            // Kept on a global key, so it applies to the whole device rather than to one profile.
            isGuestAccount = PlayerPrefsX.GetBool("TF_IsGuestAccount", false);
            return isGuestAccount;
        }
        set
        {
            isGuestAccount = value;
            PlayerPrefsX.SetBool("TF_IsGuestAccount", isGuestAccount);
        }
    }
}
