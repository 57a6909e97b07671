// Scene 0, the main menu, as its scene file would hold it.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds scene 0 by creating each object the menu needs and handing FirebaseController direct
/// references to its panels, inputs, buttons and labels, then giving LevelChanger and ResetProgress
/// theirs by field name.
/// </summary>
public static class MainMenu
{
    /// <summary>
    /// Card i in this scene and the i-th child under Player in the pharmacy scene both come from
    /// this array, so its order ties each card to the same-named player child.
    /// </summary>
    public static readonly string[] Skins = { "Anna", "Ben", "Chloe", "David", "Ella", "Finn" };

    public static void Build()
    {
        // The Audio object is built first here, as in the pharmacy scene, which builds its own as
        // well.
        Kit.Audio();
        GameObject canvas = Kit.Make("Canvas");
        Kit.Settings(canvas, out MenuButton menu, out TMP_Dropdown quality, out Button settings);
        // FirebaseController's fields set below are public, so they are assigned directly rather
        // than through Kit.Add.
        FirebaseController firebase = Kit.Make("FirebaseController").AddComponent<FirebaseController>();

        // Only this panel starts active; the signup, login, play and username panels start hidden,
        // so they can't be found by name until one is opened.
        GameObject mainMenu = firebase.mainMenuPanel = Kit.Make("MainMenuPanel", canvas);
        Kit.Button("Sign Up", mainMenu, firebase.OpenSignupPanel);
        Kit.Button("Log In", mainMenu, firebase.OpenLoginPanel);
        firebase.quitButton = Kit.Button("Quit", mainMenu, firebase.ExitApplication);

        GameObject signup = firebase.signupPanel = Kit.Make("SignupPanel", canvas, false);
        firebase.signupEmailInput = Kit.Input("SignupEmail", signup);
        firebase.signupPasswordInput = Kit.Input("SignupPassword", signup);
        firebase.eyeButton = Kit.Button("SignupEye", signup);
        // The eye button gets a disabled Outline, like the inputs Kit.Input makes; because it has
        // no Image, Show prints "outlined" once the outline is enabled.
        firebase.eyeButton.gameObject.AddComponent<Outline>().enabled = false;
        firebase.signupRememberMeToggle = Kit.Toggle("SignupRememberMe", signup);
        Kit.Button("SignupConfirm", signup, firebase.SignUpUserButton);
        Kit.Button("ToLogin", signup, firebase.OpenLoginPanel);
        // Notification labels start inactive and are hidden from Show until activated.
        firebase.notificationLabel = Kit.Text("SignupNotification", signup, "", false);

        GameObject login = firebase.loginPanel = Kit.Make("LoginPanel", canvas, false);
        firebase.loginEmailInput = Kit.Input("LoginEmail", login);
        firebase.loginPasswordInput = Kit.Input("LoginPassword", login);
        firebase.loginEyeButton = Kit.Button("LoginEye", login);
        firebase.loginEyeButton.gameObject.AddComponent<Outline>().enabled = false;
        firebase.loginRememberMeToggle = Kit.Toggle("LoginRememberMe", login);
        Kit.Button("LoginConfirm", login, firebase.LogInUserButton);
        Kit.Button("ToSignup", login, firebase.OpenSignupPanel);
        firebase.loginNotificationLabel = Kit.Text("LoginNotification", login, "", false);
        firebase.ForgotPasswordInput = Kit.Input("ForgotEmail", login);
        Kit.Button("ForgotPassword", login, firebase.ForgotPassword);
        firebase.notificationForgotLabel = Kit.Text("ForgotNotification", login, "", false);
        firebase.successForgotLabel = Kit.Text("ForgotSuccess", login, "", false);
        firebase.successEyeIcon = Kit.Image("SuccessIcon", login, "Check", false);

        GameObject play = firebase.playPanel = Kit.Make("PlayPanel", canvas, false);
        firebase.playerID = Kit.Text("PlayerID", play, "Player ID: ");
        firebase.playerDay = Kit.Text("PlayerDay", play, "DAY #");
        firebase.playButton = Kit.Button("Play", play, firebase.HasUsername);
        Kit.Button("LogOut", play, firebase.LogOutUser);
        Kit.Button("RefreshToken", play, firebase.MethodRefreshToken);
        // This button gets no click listener here; it is handed to ResetProgress as its
        // resetButton.
        Button reset = Kit.Button("ResetButton", play);
        firebase.Experimental = Kit.Input("Experimental", play);
        Kit.Button("GetUser", play, firebase.GetUser);
        Kit.Button("TestPress", play, firebase.testpress);

        GameObject names = firebase.userNamePanel = Kit.Make("UsernamePanel", canvas, false);
        firebase.Username = Kit.Input("Username", names);
        for (int i = 0; i < Skins.Length; i++)
        {
            // The lambda captures this copy, because the loop variable i is shared across
            // iterations and would read 6 when a card is clicked.
            int index = i;
            firebase.characters[i] = Kit.Image("Card" + i, names, Skins[i]);
            firebase.characters[i].gameObject.AddComponent<Outline>().effectColor = Color.black;
            // The Button sits on the card's own object, so "click Card2" calls SelectCharacter(2).
            Kit.Add<Button>(firebase.characters[i].gameObject).onClick.AddListener(() => firebase.SelectCharacter(index));
            firebase.characterText[i] = Kit.Text("CardText" + i, firebase.characters[i].gameObject, Skins[i]);
        }
        firebase.saveUsername = Kit.Button("Save", names, firebase.CheckAndSaveUsername);
        // One Back button fills both fields.
        firebase.nameBackButton = firebase.saveBackButton = Kit.Button("Back", names, firebase.HideUsername);
        firebase.WarningLabel = Kit.Text("WarningLabel", names, "NOTE: Once you saved, you can't change your name");

        Animator fade = Kit.Make("Fade", canvas).AddComponent<Animator>();
        // LevelChanger is given the same Play and Save buttons and Username input that
        // FirebaseController holds.
        Kit.Add<LevelChanger>(Kit.Make("LevelChanger"), "animator", fade, "playButton", firebase.playButton, "savePlayButton", firebase.saveUsername, "Username", firebase.Username);
        Kit.Add<ResetProgress>(Kit.Make("ResetProgress"), "resetButton", reset, "PlayPanel", play);
    }
}
