/*
 * Runs the account side of a Unity menu: it signs players up and logs them in through the Identity
 * Toolkit REST endpoints, keeps the returned localId and tokens, and reads and writes the player's
 * record in a JSON database reached over REST at databaseURL, with one node per localId. UI
 * buttons call the public methods, and every result arrives later in a RestClient promise callback
 * that switches panels, labels and Outline highlights. State is shared through the static localId,
 * the idToken and refreshToken fields, and PlayerPrefs keys such as user_localId, user_idToken,
 * user_refreshToken, rememberToken, user_username and user_day. Awake restores a remembered
 * session first, and later database calls depend on localId and idToken having been set by login,
 * sign-up or RememberMe. Token refresh posts the stored refresh token to the secure token endpoint
 * and writes the new pair back to PlayerPrefs.
 */
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Proyecto26;
using UnityEngine.SceneManagement;
using TMPro;
using Firebase.Auth;
using UnityEngine.UI;
using FullSerializer;

public class FirebaseController : MonoBehaviour
{
    // Class for deserializing the token response
    [Serializable]
    private class TokenResponse
    {
        /// <summary>
        /// Field names match the snake_case keys of the token endpoint's JSON reply, because
        /// JsonUtility fills fields by exact name; RefreshIdTokenIfNeeded reads replies into this
        /// class.
        /// </summary>
        public string id_token;
        public string refresh_token;
        public string expires_in;
    }

    /// <summary>
    /// Same shape as TokenResponse; RefreshToken deserializes its reply into this public class.
    /// </summary>
    [Serializable]
    public class TokenResponse1
    {
        public string id_token;
        public string refresh_token;
        public string expires_in;
    }

    /// <summary>
    /// Static, so one FullSerializer instance handles every TryDeserialize call in this class, both
    /// into a single User and into a Dictionary&lt;string, User&gt; of the whole tree.
    /// </summary>
    public static fsSerializer serializer = new fsSerializer(); // Define once at the class level
    public GameObject signupPanel;
    public GameObject loginPanel;
    public GameObject userNamePanel;
    public GameObject playPanel;
    public GameObject mainMenuPanel;
    public TMP_InputField signupEmailInput;
    public TMP_InputField signupPasswordInput;
    public TMP_InputField loginEmailInput;
    public TMP_InputField loginPasswordInput;
    public TMP_InputField Experimental;
    public TMP_InputField Username;
    public TMP_InputField ForgotPasswordInput;
    public TMP_Text notificationLabel;
    public TMP_Text loginNotificationLabel;
    public TMP_Text notificationForgotLabel;
    public TMP_Text successForgotLabel;
    public Button eyeButton;
    public Button loginEyeButton;
    public Button nameBackButton;
    public Button saveBackButton;
    public Button quitButton;
    public Button playButton;
    public Button saveUsername;
    public TMP_Text playerID;
    public TMP_Text playerDay;
    public TMP_Text WarningLabel;
    public Image successEyeIcon;
    public Toggle loginRememberMeToggle; // Reference to the remember me toggle for login
    public Toggle signupRememberMeToggle; // Reference to the remember me toggle for signup
    /// <summary>
    /// characters and characterText are parallel arrays: SelectCharacter uses one index for both,
    /// so characterText must be at least as long as characters.
    /// </summary>
    public Image[] characters = new Image[6];
    public TMP_Text[] characterText = new TMP_Text[6];
    /// <summary>
    /// -1 means no skin chosen yet; CheckAndSaveUsername refuses to save while this is negative,
    /// and NewCharacter writes the current value as a string.
    /// </summary>
    public int characterSelected = -1;
    /// <summary>
    /// Parsed with ColorUtility in SelectCharacter to colour the chosen character's outline.
    /// </summary>
    private readonly string outlineColorHex = "#00C0FF"; // The hex code for baby blue

    /// <summary>
    /// These are static, so their values outlive this component when a scene is reloaded.
    /// </summary>
    public static string signupemail;
    public static string signuppassword;
    public static string localId;
    /// <summary>
    /// Sent as the auth query parameter on every database request; LogOutUser sets it to null.
    /// </summary>
    string idToken;
    string refreshToken;

    User user = new User();

    /// <summary>
    /// Appended as the key query parameter to the signUp and signInWithPassword URLs.
    /// </summary>
    string AuthKey = "YOUR_FIREBASE_API_KEY";
    /// <summary>
    /// Base of every database path: a player's node is databaseURL/localId.json, with Items and
    /// Skills child nodes below it.
    /// </summary>
    string databaseURL = "https://game-database.example";
    /// <summary>
    /// Set by GetLocalId when a matching record is found, then read by RetrieveFromDatabase to
    /// build its URL.
    /// </summary>
    string getLocalId;
    /// <summary>
    /// Scratch reference reused for every Outline toggle, so it only holds whatever was looked up
    /// last; each input and button touched this way must carry an Outline component, or
    /// GetComponent returns null and the enabled assignment throws.
    /// </summary>
    Outline outlineComponent;

    //Config Firebase Refresh
    private Firebase.Auth.FirebaseAuth auth;
    TokenManager firebaseRefresh;
    /// <summary>
    /// Set to Time.time by RefreshToken after each successful refresh.
    /// </summary>
    private float lastRefreshTime;
    
    /// <summary>
    /// Looked up after a successful login so the ResetProgress component can be shown.
    /// </summary>
    ResetProgress resetProgress;
    
    void Awake()
    {
        // Used by ForgotPassword, which sends the reset email through the Firebase SDK instead of
        // REST.
        auth = Firebase.Auth.FirebaseAuth.DefaultInstance; // Store it in the variable

        // Runs during Awake so a remembered session switches straight to the play panel before the
        // player sees the login screens.
        RememberMe();

        // PlayerPrefs.GetString returns an empty string when the key is missing, so on a first
        // launch RefreshToken posts an empty token.
        refreshToken = PlayerPrefs.GetString("user_refreshToken");
    }
    
    public void OpenSignupPanel()
    {
        signupPanel.SetActive(true);
        loginPanel.SetActive(false);

    }

    public void OpenLoginPanel()
    {
        signupPanel.SetActive(false);
        loginPanel.SetActive(true);
    }

    // Log-in function
    public void LogInUser(string email, string password)
    {
        // JsonString quotes and escapes both inputs, so a quote or backslash typed into a field
        // cannot break the request body; returnSecureToken asks the endpoint to return an idToken
        // and refreshToken.
        string userData = "{\"email\":" + JsonString(email) + ",\"password\":" + JsonString(password) + ",\"returnSecureToken\":true}";
        string postURL = "https://identitytoolkit.googleapis.com/v1/accounts:signInWithPassword?key=" + AuthKey;
        // Then runs on a successful reply, deserialized into SignResponse; Catch runs on HTTP
        // error codes and network failures alike.
        RestClient.Post<SignResponse>(postURL, userData).Then(response =>
        {
            localId = response.localId;
            idToken = response.idToken;
            refreshToken = response.refreshToken;

            Debug.Log($"Login Successful! Local ID: {localId}");
            playerID.text = "Player ID: " + localId;
            // Written to PlayerPrefs here so that RememberMe, GetDayNum and HasUsername can read
            // them later, including after the scene reloads.
            PlayerPrefs.SetString("user_localId", localId);
            PlayerPrefs.SetString("user_idToken", idToken);
            PlayerPrefs.SetString("user_refreshToken", refreshToken);
            signupPanel.SetActive(false);
            playPanel.SetActive(true);
            loginPanel.SetActive(false);
            loginEmailInput.text = "";
            loginPasswordInput.text = "";

            // The flag is stored as the string "true" or "false" and only counts as true when the
            // toggle's object is active and checked; RememberMe reads it on the next Awake.
            if (loginRememberMeToggle.gameObject.activeSelf && loginRememberMeToggle.isOn)
            {
                PlayerPrefs.SetString("rememberToken", "true");
            }
            else
            {
                PlayerPrefs.SetString("rememberToken", "false");
            }

            // Clears the red highlights a previous failed attempt may have left on the login
            // fields.
            outlineComponent = loginEmailInput.GetComponent<Outline>();
            outlineComponent.enabled = false;
            outlineComponent = loginPasswordInput.GetComponent<Outline>();
            outlineComponent.enabled = false;
            outlineComponent = loginEyeButton.GetComponent<Outline>();
            outlineComponent.enabled = false;
            loginNotificationLabel.gameObject.SetActive(false);
            // GetDayNum reads the id and token from PlayerPrefs, not from the fields, which is why
            // the prefs are written above before this call.
            GetDayNum();
            
            // FindObjectOfType returns the first active ResetProgress it finds; the scene must
            // contain one or the next line throws.
            resetProgress = FindObjectOfType<ResetProgress>();
            resetProgress.ResetVisible();
            
            //now get username
            RestClient.Get($"{databaseURL}/{localId}.json?auth={idToken}").Then(userResponse =>
            {
                // The reply for this player's node is parsed and deserialized into a User; a
                // non-empty username is cached under user_username, while an empty one leaves the
                // existing pref untouched.
                var data = fsJsonParser.Parse(userResponse.Text);
                User userInfo = null;
                serializer.TryDeserialize(data, ref userInfo);

                //This is for displaying the imported Username
                if (userInfo.username != "")
                {
                    string username = userInfo.username;
                    PlayerPrefs.SetString("user_username", username);
                }
            });

            //this statement means to directly load
            if (loginRememberMeToggle.isOn)
            {
                // Loads scene 0 without waiting for the username request started above, so that
                // callback may complete after the scene has changed.
                SceneManager.LoadScene(0);
            }
            
        }).Catch(error =>
        {
            //This is for displaying the error (wrong email or password)
            if (error.ToString().Contains("HTTP"))
            {
                // Any error whose text contains "HTTP" is reported as bad credentials; this check
                // comes first, so an error mentioning both HTTP and an unresolved host gets this
                // message.
                loginNotificationLabel.text = "The email or password you entered is incorrect.";
                loginNotificationLabel.gameObject.SetActive(true);
                outlineComponent = loginEmailInput.GetComponent<Outline>();
                outlineComponent.enabled = true;
                outlineComponent = loginPasswordInput.GetComponent<Outline>();
                outlineComponent.enabled = true;
                outlineComponent = loginEyeButton.GetComponent<Outline>();
                outlineComponent.enabled = true;
            }
            else if (error.ToString().Contains("Cannot resolve destination host"))
            {
                loginNotificationLabel.text = "Connection error. Please check your internet connection";
                loginNotificationLabel.gameObject.SetActive(true);
            }
            else
            {
                // Other failures hide the label instead of showing a message.
                loginNotificationLabel.gameObject.SetActive(false);
            }
        });
    }

    // Sign-up pop-out function
    public void SignUpUser(string email, string password)
    {
        // Along with the credentials the body carries an empty username and a day; the number 1 is
        // concatenated into the text, so day goes out as the JSON string "1".
        string userData = "{\"email\":" + JsonString(email) + ",\"password\":" + JsonString(password) + ",\"username\":\"" + "" + "\",\"day\":\"" + 1 + "\",\"returnSecureToken\":true}";
        Debug.Log("Sending sign-up request.");
        string signupURL = "https://identitytoolkit.googleapis.com/v1/accounts:signUp?key=" + AuthKey;
        RestClient.Post<SignResponse>(signupURL, userData).Then(response =>
        {
            // A null reply is treated as a failed sign-up and gets a generic message.
            if (response != null)
            {
                localId = response.localId;
                idToken = response.idToken;
                refreshToken = response.refreshToken;
                // Copied from the inputs before they are cleared a few lines below.
                signupemail = signupEmailInput.text;
                signuppassword = signupPasswordInput.text;
                PlayerPrefs.SetString("user_localId", localId);
                PlayerPrefs.SetString("user_idToken", idToken);
                PlayerPrefs.SetString("user_refreshToken", refreshToken);
                playerID.text = "Player ID: " + localId;
                // PostToDatabase builds its URL from localId and idToken, so it must come after
                // they are assigned above.
                PostToDatabase();
                signupPanel.SetActive(false);
                playPanel.SetActive(true);

                signupEmailInput.text = "";
                signupPasswordInput.text = "";
                notificationLabel.gameObject.SetActive(false);

                if (signupRememberMeToggle.gameObject.activeSelf && signupRememberMeToggle.isOn)
                {
                    PlayerPrefs.SetString("rememberToken", "true");
                }
                else
                {
                    PlayerPrefs.SetString("rememberToken", "false");
                }

                GetDayNum();
                
                // As on login, the scene reloads at once when remember-me is checked, whatever the
                // toggle's active state.
                if (signupRememberMeToggle.isOn)
                {
                    SceneManager.LoadScene(0);
                }
            }
            else
            {
                notificationLabel.text = "Sign-up failed. Please try again.";
                notificationLabel.gameObject.SetActive(true);
            }
        }).Catch(error =>
        {
            //This is for displaying the error (email exists)
            Debug.Log("Sign-up error: " + error);
            // On sign-up, an HTTP error is read as the email already being registered, and only
            // the email field is highlighted.
            if (error.ToString().Contains("HTTP"))
            {
                notificationLabel.text = "An account already exists with this email address.";
                notificationLabel.gameObject.SetActive(true);
                outlineComponent = signupEmailInput.GetComponent<Outline>();
                outlineComponent.enabled = true;
            }
            else if (error.ToString().Contains("Cannot resolve destination host"))
            {
                notificationLabel.text = "Connection error. Please check your internet connection";
                notificationLabel.gameObject.SetActive(true);
            }
            else
            {
                notificationLabel.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// GetLocalId only starts a request, so the next read of user.signuppassword sees the record
    /// held before that request; DisplaySmth refreshes the text once RetrieveFromDatabase later
    /// completes.
    /// </summary>
    public void GetUser()
    {

        Debug.Log("It started here");
        GetLocalId();
        Experimental.text = user.signuppassword;

        Debug.Log("It finished here");

    }

    public void DisplaySmth()
    {
        Experimental.text = user.signuppassword;
        Debug.Log("It passed here 3");
    }

    // Post user data to Firebase database
    void PostToDatabase()
    {
        // The local variable shadows the user field; the PUT replaces the whole node at localId
        // with a new UserCollaterals object, so any fields already stored there are overwritten.
        UserCollaterals user = new UserCollaterals();
        RestClient.Put($"{databaseURL}/{localId}.json?auth={idToken}", user);
        Debug.Log("Account Successfully Created!");
    }

    // Get user data from Firebase database
    void RetrieveFromDatabase()
    {
        // Reads the node for getLocalId, stores the result in the user field and then shows it
        // through DisplaySmth.
        RestClient.Get<User>($"{databaseURL}/{getLocalId}.json?auth={idToken}")
.Then(response =>
{
    Debug.Log(response.signupemail);
    Debug.Log(response.signuppassword);
    user = response;
    DisplaySmth();
});
    }

    // Listener function for confirm button usage (Sign-up)
    public void SignUpUserButton()
    {
        // Sign-up is sent only when ValidateInput passes, whereas login in LogInUserButton sends
        // whatever is typed.
        if (ValidateInput())
        {
            SignUpUser(signupEmailInput.text, signupPasswordInput.text);
        }
    }

    // Listener function for confirm button usage (Log-in)
    public void LogInUserButton()
    {
        LogInUser(loginEmailInput.text, loginPasswordInput.text);
    }

    // Gets the local ID number of the user
    private void GetLocalId()
    {
        // Downloads the entire database root and deserializes it as a dictionary of User keyed by
        // node name, then scans for the record whose localId equals the static localId; the first
        // match triggers RetrieveFromDatabase, and no match does nothing.
        RestClient.Get($"{databaseURL}" + "/.json?auth=" + idToken).Then(response =>
        {
            var data = fsJsonParser.Parse(response.Text);
            Dictionary<string, User> userDictionary = null;
            serializer.TryDeserialize(data, ref userDictionary);

            Debug.Log("do we reach here");

            foreach (User user in userDictionary.Values)
            {
                if (user.localId == localId)
                {
                    Debug.Log("Got the ID");
                    getLocalId = user.localId;
                    RetrieveFromDatabase();
                    break;
                }
            }
        });
    }



    #region validation

    // Validation for setting outline on and off for either password or email input
    public bool ValidateInput()
    {
        string email = signupEmailInput.text;
        string password = signupPasswordInput.text;

        if (!IsValidEmail(email))
        {
            notificationLabel.gameObject.SetActive(true);
            notificationLabel.text = "Invalid email format.";
            outlineComponent = signupEmailInput.GetComponent<Outline>();
            outlineComponent.enabled = true;

            // When both rules fail, the message and highlights cover both fields before the method
            // returns false.
            if (password.Length <= 6)
            {
                notificationLabel.gameObject.SetActive(true);
                notificationLabel.text = "Invalid email format & Password must be more than 6 characters.";
                outlineComponent = signupPasswordInput.GetComponent<Outline>();
                outlineComponent.enabled = true;
                outlineComponent = eyeButton.GetComponent<Outline>();
                outlineComponent.enabled = true;
            }
            else
            {
                outlineComponent = signupPasswordInput.GetComponent<Outline>();
                outlineComponent.enabled = false;
                outlineComponent = eyeButton.GetComponent<Outline>();
                outlineComponent.enabled = false;
            }

            return false;
        }
        else
        {
            outlineComponent = signupEmailInput.GetComponent<Outline>();
            outlineComponent.enabled = false;
        }

        // Only reached with a valid email, so the messages here concern the password alone.
        if (password.Length <= 6)
        {
            notificationLabel.gameObject.SetActive(true);
            notificationLabel.text = "Password must be more than 6 characters.";

            outlineComponent = signupPasswordInput.GetComponent<Outline>();
            outlineComponent.enabled = true;
            outlineComponent = eyeButton.GetComponent<Outline>();
            outlineComponent.enabled = true;
            return false;
        }
        else
        {
            outlineComponent = signupPasswordInput.GetComponent<Outline>();
            outlineComponent.enabled = false;
            outlineComponent = eyeButton.GetComponent<Outline>();
            outlineComponent.enabled = false;
        }

        // By this point both rules have already passed, so this branch always returns true and the
        // final return false is never reached.
        if (IsValidEmail(email) && password.Length > 6)
        {
            notificationLabel.gameObject.SetActive(false);
            return true;
        }
        return false;
    }


    private bool IsValidEmail(string email)
    {
        string emailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
        return Regex.IsMatch(email, emailPattern);
    }

    // Writes a value as a quoted, escaped JSON string literal
    private static string JsonString(string value)
    {
        // Printing an fsData string yields a quoted, escaped literal; a null value is printed as
        // the empty string literal.
        return fsJsonPrinter.CompressedJson(new fsData(value ?? ""));
    }

    #endregion

    public void SaveUsername()
    {
        // The PATCH merges the username field into the player's node without replacing its other
        // children; the same trimmed name is cached locally.
        string userData = "{\"username\":" + JsonString(Username.text.Trim()) + "}";
        PlayerPrefs.SetString("user_username", Username.text.Trim());
        RestClient.Patch($"{databaseURL}/{localId}.json?auth={idToken}", userData)
            .Then(response =>
            {
                Debug.Log("Username saved!");
                // Each of these starts its own PATCH and none waits for another; the scene
                // coroutine also starts at once, so the writes may still be in flight when scene 1
                // loads.
                NewCharacter();
                NewDay();
                NewCoins();
                NewReputation();
                NewSpeed();
                NewDash();
                NewStamina();
                StartCoroutine(LoadSceneAfterDelay());
            })
            .Catch(error =>
            {
                Debug.Log("Error saving username: " + error);
            });
    }

        /// <summary>
        /// Loads scene 1, waiting 1.7 seconds first when a username is cached and no time when it
        /// is empty.
        /// </summary>
        IEnumerator LoadSceneAfterDelay()
    {
        if (PlayerPrefs.GetString("user_username") == "")
        {
            yield return new WaitForSeconds(0f);
            SceneManager.LoadScene(1);
        }
        else
        {
            yield return new WaitForSeconds(1.7f);
            SceneManager.LoadScene(1);
        }
    }

    public void NewCharacter()
    {
        // The index is sent as a string, so selecting index 2 writes {"character": "2"} into the
        // player's node.
        string userData = "{\"character\": \"" + characterSelected.ToString() + "\"}";
        RestClient.Patch($"{databaseURL}/{localId}.json?auth={idToken}", userData)
            .Then(response =>
            {
                Debug.Log("Character created!");
            })
            .Catch(error =>
            {
                Debug.Log("Error saving character: " + error);
            });
    }
    
    /// <summary>
    /// Resets the node's day to the string "1", matching the value sent at sign-up.
    /// </summary>
    public void NewDay()
    {
        int day = 1;
        string userData = "{\"day\": \"" + day.ToString() + "\"}";
        RestClient.Patch($"{databaseURL}/{localId}.json?auth={idToken}", userData)
            .Then(response =>
            {
                Debug.Log("Day created!");
            })
            .Catch(error =>
            {
                Debug.Log("Error saving day: " + error);
            });
    }
    
    public void NewCoins()
    {
        int coins = 0;
        string userData = "{\"coins\": \"" + coins.ToString() + "\"}";
        // Coins and reputation live in the Items child of the player's node, so these PATCHes
        // leave the root fields alone.
        RestClient.Patch($"{databaseURL}/{localId}/Items.json?auth={idToken}", userData)
            .Then(response =>
            {
                Debug.Log("Coins created!");
            })
            .Catch(error =>
            {
                Debug.Log("Error saving coins: " + error);
            });
    }
    
    public void NewReputation()
    {
        int reputation = 0;
        string userData = "{\"reputation\": \"" + reputation.ToString() + "\"}";
        RestClient.Patch($"{databaseURL}/{localId}/Items.json?auth={idToken}", userData)
            .Then(response =>
            {
                Debug.Log("Reputation created!");
            })
            .Catch(error =>
            {
                Debug.Log("Error saving reputation: " + error);
            });
    }
    
    public void NewSpeed()
    {
        int speed = 1;
        string userData = "{\"speed\": \"" + speed.ToString() + "\"}";
        // Speed, dash and stamina live in the Skills child of the player's node.
        RestClient.Patch($"{databaseURL}/{localId}/Skills.json?auth={idToken}", userData)
            .Then(response =>
            {
                Debug.Log("Speed created!");
            })
            .Catch(error =>
            {
                Debug.Log("Error saving speed: " + error);
            });
    }
    
    public void NewDash()
    {
        bool dash = false;
        // bool.ToString gives "False" with a capital F, so the stored value is the string "False",
        // not a JSON boolean.
        string userData = "{\"dash\": \"" + dash.ToString() + "\"}";
        RestClient.Patch($"{databaseURL}/{localId}/Skills.json?auth={idToken}", userData)
            .Then(response =>
            {
                Debug.Log("Speed created!");
            })
            .Catch(error =>
            {
                Debug.Log("Error saving dash: " + error);
            });
    }

    public void NewStamina()
    {
        int stamina = 1;
        string userData = "{\"stamina\": \"" + stamina.ToString() + "\"}";
        RestClient.Patch($"{databaseURL}/{localId}/Skills.json?auth={idToken}", userData)
            .Then(response =>
            {
                Debug.Log("Stamina created!");
            })
            .Catch(error =>
            {
                Debug.Log("Error saving dash: " + error);
            });
    }

    /// <summary>
    /// Clears the typed name and returns from the username panel to the play panel.
    /// </summary>
    public void HideUsername()
    {
        Username.text = String.Empty;
        userNamePanel.SetActive(false);
        playPanel.SetActive(true);
    }

    /// <summary>
    /// Checks run in order: an empty trimmed name stops first, then a missing character choice, and
    /// only then is the whole user tree downloaded to test uniqueness.
    /// </summary>
    public void CheckAndSaveUsername()
    {
        if (Username.text.Trim() == "")
        {
            WarningLabel.text = "NOTE: Username cannot be empty.";
            outlineComponent = Username.GetComponent<Outline>();
            outlineComponent.enabled = true;
            return;
        }

        if (characterSelected < 0)
        {
            WarningLabel.text = "NOTE: Please customize your character skin.";
            return;
        }

        PlayerPrefs.SetString("user_username", Username.text.Trim());
        RestClient.Get($"{databaseURL}/.json?auth={idToken}").Then(response =>
        {
            var data = fsJsonParser.Parse(response.Text);
            Dictionary<string, User> userDictionary = null;
            serializer.TryDeserialize(data, ref userDictionary);

            bool usernameExists = false;

            foreach (User user in userDictionary.Values)
            {
                // The comparison ignores case, so "Bob" conflicts with an existing "bob".
                if (user.username.Equals(Username.text.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    usernameExists = true;
                    break;
                }
            }

            if (usernameExists)
            {
                WarningLabel.text = "NOTE: Username already exists. Please choose another one.";
                outlineComponent = Username.GetComponent<Outline>();
                outlineComponent.enabled = true;
            }
            else
            {
                WarningLabel.text = "NOTE: Once you saved, you can't change your name";
                outlineComponent = Username.GetComponent<Outline>();
                outlineComponent.enabled = false;
                SaveUsername();
            }
        }).Catch(error =>
        {
            Debug.Log("Failed to refresh token: " + error.Message);
            // Any failure to read the tree ends the session through LogOutUser.
            LogOutUser();
        });
    }

    public void testpress()
    {
        RetrieveFromDatabase();
    }

    /// <summary>
    /// The username pref is set to an empty string rather than deleted, so later GetString calls
    /// read ""; rememberToken is kept, but with user_localId gone RememberMe's restore branch
    /// cannot run on the next Awake.
    /// </summary>
    public void LogOutUser()
    {
        // Clear user data
        localId = null;
        idToken = null;
        PlayerPrefs.DeleteKey("user_localId");
        PlayerPrefs.DeleteKey("user_idToken");
        PlayerPrefs.DeleteKey("user_refreshToken");
        PlayerPrefs.DeleteKey("user_day");
        PlayerPrefs.SetString("user_username", "");

        // Update UI
        playPanel.SetActive(false);
        mainMenuPanel.SetActive(true);
        playerID.text = "Player ID: ";
    }

    public void ExitApplication()
    {
        // Quits the application
        Application.Quit();
    }

    /// <summary>
    /// The locals shadow the fields: this works only from PlayerPrefs, refreshing the token before
    /// it reads the player's node.
    /// </summary>
    public void HasUsername()
    {
        string localId = PlayerPrefs.GetString("user_localId");
        string idToken = PlayerPrefs.GetString("user_idToken");
        string refreshToken = PlayerPrefs.GetString("user_refreshToken");

        Debug.Log("Refreshing ID token before checking username.");
        RefreshIdTokenIfNeeded(refreshToken, () =>
        {
            // Re-read because the refresh has just rewritten the stored token and the captured
            // local still holds the old one.
            idToken = PlayerPrefs.GetString("user_idToken");
            RestClient.Get($"{databaseURL}/{localId}.json?auth={idToken}").Then(response =>
            {
                var data = fsJsonParser.Parse(response.Text);
                User userData = null;
                serializer.TryDeserialize(data, ref userData);
                // A missing record, read back as null, has no name yet either.
                if (userData == null || userData.username == "")
                {
                    userNamePanel.SetActive(true);
                    playPanel.SetActive(false);
                }
                else
                {
                    PlayerPrefs.SetString("user_username", userData.username);
                    StartCoroutine(LoadSceneAfterDelay());
                    playPanel.SetActive(true);
                    mainMenuPanel.SetActive(false);
                    userNamePanel.SetActive(false);
                }
            }).Catch(error =>
            {
                Debug.Log("Failed to get user data: " + error.Message);
                // On a failed read it refreshes again and calls itself, repeating as long as the
                // read fails and the refresh succeeds.
                RefreshIdTokenIfNeeded(refreshToken, () =>
                {
                    HasUsername();
                });
            });
        });
    }

    /// <summary>
    /// Posts the refresh token every time it is called, whatever the token's age; onComplete runs
    /// only after a successful refresh, and on failure control passes to MethodRefreshToken, which
    /// uses the refreshToken field instead of this parameter.
    /// </summary>
    void RefreshIdTokenIfNeeded(string refreshToken, Action onComplete)
    {
        string url = "https://securetoken.googleapis.com/v1/token?key=";
        string key = "YOUR_FIREBASE_API_KEY";

        // Construct the formatted payload
        string jsonPayload = $"{{\"grant_type\": \"refresh_token\", \"refresh_token\": \"{refreshToken}\"}}";

        Debug.Log("Sending token refresh request.");

        // The non-generic Post hands back the raw response, whose Text is deserialized below.
        RestClient.Post(url + key, jsonPayload).Then(response =>
        {
            // Deserialize the response
            TokenResponse tokenResponse = JsonUtility.FromJson<TokenResponse>(response.Text);
            Debug.Log("the payload response is: " + tokenResponse);
            // Save the new tokens
            PlayerPrefs.SetString("user_idToken", tokenResponse.id_token);
            // The endpoint also returns a new refresh token, which replaces the stored one;
            // PlayerPrefs.Save writes both to disk at once.
            PlayerPrefs.SetString("user_refreshToken", tokenResponse.refresh_token);
            PlayerPrefs.Save();
            Debug.Log("ID token refreshed.");

            // Continue with the original request
            onComplete?.Invoke();
        }).Catch(error =>
        {
            Debug.Log("Failed to refresh token: " + error.Message);

            MethodRefreshToken();
        });
    }

    /// <summary>
    /// An empty or badly formed address shows an error and highlights the field without sending
    /// anything.
    /// </summary>
    public void ForgotPassword()
    {
        string email = ForgotPasswordInput.text;
        if (string.IsNullOrEmpty(email) || !IsValidEmail(email))
        {
            notificationForgotLabel.text = "Please enter a valid email address.";
            notificationForgotLabel.gameObject.SetActive(true);
            successForgotLabel.gameObject.SetActive(false);
            successEyeIcon.gameObject.SetActive(false);
            notificationForgotLabel.gameObject.SetActive(true);
            outlineComponent = ForgotPasswordInput.GetComponent<Outline>();
            outlineComponent.enabled = true;
        }
        else
        {
            // The success message appears before the request is sent and is withdrawn by the
            // callback if the request is canceled or faults.
            successForgotLabel.text = "Password reset email sent! Check your inbox.";
            successForgotLabel.gameObject.SetActive(true);
            successEyeIcon.gameObject.SetActive(true);
            notificationForgotLabel.gameObject.SetActive(false);
            outlineComponent = ForgotPasswordInput.GetComponent<Outline>();
            outlineComponent.enabled = false;
            // FromCurrentSynchronizationContext runs the continuation back on the Unity main
            // thread, which the label and icon changes need.
            auth.SendPasswordResetEmailAsync(email).ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    notificationForgotLabel.text = "Password reset request canceled.";
                    notificationForgotLabel.gameObject.SetActive(true);
                    successEyeIcon.gameObject.SetActive(false);
                    return;
                }

                successForgotLabel.text = "Password reset email sent! Check your inbox.";
                successForgotLabel.gameObject.SetActive(true);
                successEyeIcon.gameObject.SetActive(true);
                notificationForgotLabel.gameObject.SetActive(false);
                Debug.Log("Password reset email sent.1");

                // A faulted task overrides the success state set just above; since both are set
                // within one callback, only the final state is drawn.
                if (task.IsFaulted)
                {
                    notificationForgotLabel.text = "This email doesn't have an account";
                    notificationForgotLabel.gameObject.SetActive(true);
                    successForgotLabel.gameObject.SetActive(false);
                    successEyeIcon.gameObject.SetActive(false);
                    return;
                }

                successForgotLabel.text = "Password reset email sent! Check your inbox.";
                successForgotLabel.gameObject.SetActive(true);
                successEyeIcon.gameObject.SetActive(true);
                notificationForgotLabel.gameObject.SetActive(false);
                Debug.Log("Password reset email sent.2");
                Debug.Log("Password reset email sent.3");
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    /// <summary>
    /// Reloads localId and idToken from PlayerPrefs into the static and instance fields; it changes
    /// no UI.
    /// </summary>
    public void DisplayPlayerID()
    {
        localId = PlayerPrefs.GetString("user_localId");
        idToken = PlayerPrefs.GetString("user_idToken");
    }

    /// <summary>
    /// "true" with both ids stored restores the session and shows the play panel; "false" deletes
    /// the stored ids but keeps the refresh token; any other value, including a missing key read as
    /// "", leaves everything untouched.
    /// </summary>
    public void RememberMe()
    {
        string rememberToken = PlayerPrefs.GetString("rememberToken");

        if (rememberToken == "true")
        {
            string localId = PlayerPrefs.GetString("user_localId");
            string idToken = PlayerPrefs.GetString("user_idToken");
            Debug.Log("Local ID: " + localId);

            if (!string.IsNullOrEmpty(localId) && !string.IsNullOrEmpty(idToken))
            {
                // The local of the same name hides the static field, so the class name and this
                // are needed to reach the shared values.
                FirebaseController.localId = localId;
                this.idToken = idToken;
                playerID.text = "Player ID: " + localId;
                GetDayNum();
                signupPanel.SetActive(false);
                playPanel.SetActive(true);
                loginPanel.SetActive(false);
                loginEmailInput.text = "";
                this.loginPasswordInput.text = "";
                outlineComponent = this.loginEmailInput.GetComponent<Outline>();
                outlineComponent.enabled = false;
                outlineComponent = this.loginPasswordInput.GetComponent<Outline>();
                outlineComponent.enabled = false;
                outlineComponent = this.loginEyeButton.GetComponent<Outline>();
                outlineComponent.enabled = false;
                this.loginNotificationLabel.gameObject.SetActive(false);
                this.mainMenuPanel.SetActive(false);
            }
        }
        else if (rememberToken == "false")
        {
            PlayerPrefs.DeleteKey("user_localId");
            PlayerPrefs.DeleteKey("user_idToken");
        }
    }
    
    /// <summary>
    /// Reads its id and token from PlayerPrefs, so callers must have written them first; a stored
    /// day of "3" shows "DAY #3" and is cached as the int 3 under user_day.
    /// </summary>
    private void GetDayNum()
    {
        string localId = PlayerPrefs.GetString("user_localId");
        string idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Get($"{databaseURL}/{localId}.json?auth={idToken}")
            .Then(response =>
            {
                var data = fsJsonParser.Parse(response.Text);
                User userData = null;
                serializer.TryDeserialize(data, ref userData);

                if (userData != null)
                {
                    int totalDays = int.Parse(userData.day);
                    playerDay.text = "DAY #" + totalDays;
                    PlayerPrefs.SetInt("user_day", totalDays);
                }
                else
                {
                    Debug.Log("Deserialization failed. User is null.");
                }
            })
            .Catch(error =>
            {
                
                // GetInt returns 0 for a missing key, and 0 is shown as day 1, so a first offline
                // launch still reads "DAY #1".
                int cachedDay = PlayerPrefs.GetInt("user_day");
                if (cachedDay == 0)
                {
                    cachedDay = 1;
                }
                playerDay.text = "DAY #" + cachedDay;
                
                
                Debug.Log("Failed to get Day: " + error + "\nReturning to Main Menu");
            });
    }

    public void MethodRefreshToken()
    {
        // Call this method periodically to refresh the token
        RefreshToken();
    }

    /// <summary>
    /// Posts the refreshToken field, loaded from PlayerPrefs in Awake or set by login or sign-up;
    /// if this refresh also fails the player is logged out.
    /// </summary>
    private void RefreshToken()
    {
        string url = "https://securetoken.googleapis.com/v1/token?key=YOUR_FIREBASE_API_KEY";

        // Construct the formatted payload
        string jsonPayload = $"{{\"grant_type\": \"refresh_token\", \"refresh_token\": \"{refreshToken}\"}}";

        RestClient.Post(url, jsonPayload).Then(response =>
        {
            // Deserialize the response
            TokenResponse1 tokenResponse = JsonUtility.FromJson<TokenResponse1>(response.Text);

            // Save the new tokens
            PlayerPrefs.SetString("user_idToken", tokenResponse.id_token);
            PlayerPrefs.SetString("user_refreshToken", tokenResponse.refresh_token);
            PlayerPrefs.Save();

            lastRefreshTime = Time.time;
            Debug.Log("Token refreshed successfully.");
        }).Catch(error =>
        {
            Debug.Log("Failed to refresh token: " + error.Message);
            LogOutUser();
        });
    }

    public void SelectCharacter(int index)
    {

        // Indices outside the characters array are rejected before anything changes.
        if (index < 0 || index >= characters.Length)
        {
            Debug.LogError("Invalid character index: " + index);
            return;
        }
        // Adds an Outline when the image has none, so the colour change below always has a target.
        Outline outline = this.characters[index].GetComponent<Outline>();
        if (outline == null)
        {
            outline = this.characters[index].gameObject.AddComponent<Outline>();
        }

        Color outlineColor;
        // If the hex string does not parse, the outline keeps its current colour.
        if (ColorUtility.TryParseHtmlString(outlineColorHex, out outlineColor))
        {
            outline.effectColor = outlineColor;
        }

        this.characterText[index].color = Color.yellow;
        // Every other character gets a black outline and white text, adding an Outline where
        // missing; for example, selecting 2 of 6 colours indices 0, 1, 3, 4 and 5 this way.
        for (int i = 0; i < this.characters.Length; i++)
        {
            if (i != index)
            {
                Outline defaultOutline = this.characters[i].GetComponent<Outline>();
                if (defaultOutline != null)
                {
                    defaultOutline.effectColor = Color.black;
                }
                else
                {
                    defaultOutline = this.characters[i].gameObject.AddComponent<Outline>();
                    defaultOutline.effectColor = Color.black;
                }
                this.characterText[i].color = Color.white;
            }

        }

        this.characterSelected = index;
    }
}
