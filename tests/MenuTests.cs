// The main menu's jobs, through the example's scene 0, and the rules they rest on.
using System.Linq;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds a new Game. The Game points PlayerPrefs at a fresh temp file and loads scene 0,
/// so no test sees another's saved player. A test that simulates a restart passes game.Prefs on,
/// which keeps the same file.
/// </summary>
public class MenuTests
{
    [Fact]
    public void SignUpCreatesTheAccountAndItsRecord()
    {
        Game game = new Game();
        game.SignUp();
        // The id is read after SignUp returns, because SignUp waits until user_localId has been
        // stored.
        string id = PlayerPrefs.GetString("user_localId");
        Assert.True(Game.Shown("PlayPanel"));
        Assert.Equal("Player ID: " + id, Game.Text("PlayerID"));
        // Db reads the record with the stored id and token. The username is still empty here,
        // because no name is picked before Play.
        JsonNode record = game.Db();
        Assert.Equal(new[] { id, game.Email, "secret123", "", "1" }, new[] { "localId", "signupemail", "signuppassword", "username", "day" }.Select(key => (string)record[key]));
    }

    [Fact]
    public void SignUpRefusesABadEmailAShortPasswordAndATakenEmail()
    {
        Game game = new Game();
        // "bad" fails the email format. 1234567 has seven characters, so only the email message
        // appears and only the email outline turns on.
        game.Do("click Sign Up", "type SignupEmail bad", "type SignupPassword 1234567", "click SignupConfirm");
        Assert.Equal("Invalid email format.", Game.Text("SignupNotification"));
        Assert.Equal((true, false), (Game.Get<Outline>("SignupEmail").enabled, Game.Get<Outline>("SignupPassword").enabled));
        // 123456 has six characters, and the message requires more than six, so both failures are
        // now reported together.
        game.Do("type SignupPassword 123456", "click SignupConfirm");
        Assert.Equal("Invalid email format & Password must be more than 6 characters.", Game.Text("SignupNotification"));
        game.Do("type SignupEmail a@b.co", "click SignupConfirm");
        Assert.Equal("Password must be more than 6 characters.", Game.Text("SignupNotification"));
        Assert.Equal((false, true, true), (Game.Get<Outline>("SignupEmail").enabled, Game.Get<Outline>("SignupPassword").enabled, Game.Get<Outline>("SignupEye").enabled));
        // Half a second of frames without the request log line shows that a form failing its
        // checks never reaches the server.
        game.Host.Frames(0.5f);
        Assert.DoesNotContain("Sending sign-up request.", game.Log);

        game.SignUp();
        // The same email is tried again after logging out, so the server must answer that the
        // address is taken.
        game.Do("click LogOut", "click Sign Up", "type SignupEmail " + game.Email, "type SignupPassword secret123", "click SignupConfirm");
        game.Until(() => Game.Text("SignupNotification") == "An account already exists with this email address.");
        Assert.True(Game.Shown("SignupNotification") && Game.Get<Outline>("SignupEmail").enabled);
    }

    [Fact]
    public void LogInOpensThePlayPanelCachesTheNameAndRemembersTheSession()
    {
        Game game = new Game();
        game.SignUp();
        // The name is patched straight into the server record so that Log In has a username to
        // fetch and cache.
        game.Db("", "{\"username\":\"Ann\"}");
        // LoginRememberMe is clicked before LoginConfirm, which is why rememberToken is expected
        // to be "true" afterwards.
        game.Do("click LogOut", "click Log In", "type LoginEmail " + game.Email, "type LoginPassword secret123", "click LoginRememberMe", "click LoginConfirm");
        game.Until(() => PlayerPrefs.GetString("user_username") == "Ann" && Game.Text("PlayerDay") == "DAY #1");
        Assert.Equal("true", PlayerPrefs.GetString("rememberToken"));
        Assert.True(Game.Shown("PlayPanel") && Game.Shown("ResetButton") && !Game.Shown("MainMenuPanel"));
        Assert.Equal("Player ID: " + PlayerPrefs.GetString("user_localId"), Game.Text("PlayerID"));
    }

    [Fact]
    public void LogInRefusesAWrongPasswordAndSaysWhenThereIsNoConnection()
    {
        Game game = new Game();
        game.SignUp();
        game.Do("click LogOut", "click Log In", "type LoginEmail " + game.Email, "type LoginPassword wrong123", "click LoginConfirm");
        game.Until(() => Game.Text("LoginNotification") == "The email or password you entered is incorrect.");
        Assert.True(Game.Get<Outline>("LoginEmail").enabled && Game.Get<Outline>("LoginPassword").enabled && Game.Get<Outline>("LoginEye").enabled);
        // Game sets this variable only once, in its static constructor. It is therefore put back
        // in finally, or every later test in the process would keep the unreachable host.
        string server = System.Environment.GetEnvironmentVariable("FIREBASE_EMULATOR_HOST");
        // The .invalid top-level domain is reserved and never resolves, so the request fails with
        // a connection error rather than a server reply.
        System.Environment.SetEnvironmentVariable("FIREBASE_EMULATOR_HOST", "nohost.invalid:1");
        try
        {
            game.Do("type LoginPassword secret123", "click LoginConfirm");
            game.Until(() => Game.Text("LoginNotification") == "Connection error. Please check your internet connection");
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("FIREBASE_EMULATOR_HOST", server);
        }
        Assert.False(Game.Shown("PlayPanel"));
    }

    [Fact]
    public void ARestartOpensOnARememberedSessionAndDropsAForgottenOne()
    {
        Game game = new Game();
        // SignUp(true) ticks remember-me. Building a new Game on the same prefs file then acts as
        // a restart of the application.
        game.SignUp(true);
        game = new Game(game.Prefs);
        game.Until(() => Game.Text("PlayerDay") == "DAY #1");
        Assert.True(Game.Shown("PlayPanel") && !Game.Shown("MainMenuPanel") && Game.Shown("ResetButton"));

        game.Do("click LogOut");
        // The prefix gives a second, unused address, so the next sign-up is not refused as taken.
        game.Email = "b" + game.Email;
        game.SignUp();
        // This account was made without remember-me, so the restart is expected to blank
        // user_localId and store rememberToken as "false".
        game = new Game(game.Prefs);
        Assert.Equal(("", "false"), (PlayerPrefs.GetString("user_localId"), PlayerPrefs.GetString("rememberToken")));
        Assert.True(Game.Shown("MainMenuPanel") && !Game.Shown("PlayPanel"));
    }

    [Fact]
    public void PlayRefreshesTheTokenThenAsksForANameOrOpensThePharmacy()
    {
        Game game = new Game();
        game.SignUp();
        string token = PlayerPrefs.GetString("user_idToken");
        game.Do("click Play");
        game.Until(() => Game.Shown("UsernamePanel"));
        // A different token after Play shows that Play refreshed the session before deciding which
        // panel to open.
        Assert.NotEqual(token, PlayerPrefs.GetString("user_idToken"));
        Assert.False(Game.Shown("PlayPanel"));
        // PUT with null removes the whole record. Play still opens the name panel instead of
        // failing.
        game.Db("", "null", "PUT");
        game.Do("click Back", "click Play");
        game.Until(() => Game.Shown("UsernamePanel"));

        game.Db("", "{\"username\":\"Ann\"}");
        game.Do("click Back", "click Play");
        game.Until(() => PlayerPrefs.GetString("user_username") == "Ann");
        // Frames are counted from the moment the name is cached until scene 1 loads, capped at
        // 100. Multiplied by Host.FrameTime, the count must give a delay of 1.7 to 1.75 seconds.
        int frames = 0;
        for (; Engine.loadedScene == 0 && frames < 100; frames++)
        {
            game.Host.Frame();
        }
        Assert.InRange(frames * Host.FrameTime, 1.7f, 1.75f);
    }

    [Fact]
    public void ThePickedCardIsHighlightedAndSavingStoresTheNameAndStarterValues()
    {
        Game game = new Game();
        game.SignUp();
        game.Do("click Play");
        game.Until(() => Game.Shown("UsernamePanel"));
        // Card3 is picked and then Card0, so the checks below also show that choosing another card
        // clears the earlier highlight.
        game.Do("click Card3", "click Card0");
        Assert.Equal(Color.yellow, Game.Get<TMP_Text>("CardText0").color);
        // The highlight outline is the colour (0, 192/255, 1). The unpicked card goes back to a
        // white label and a black outline.
        Assert.Equal(new Color(0f, 192f / 255f, 1f), Game.Get<Outline>("Card0").effectColor);
        Assert.Equal((Color.white, Color.black), (Game.Get<TMP_Text>("CardText3").color, Game.Get<Outline>("Card3").effectColor));
        // The name is typed with a space before and after. The stored name at the end is expected
        // without them, so saving trims the input. Six characters of the random email keep it
        // unique.
        game.Do("type Username  Zoe" + game.Email.Substring(0, 6) + " ");
        game.Host.Frame();
        game.Do("click Save");
        game.Until(() => Engine.loadedScene == 1);
        // Exactly one FadeOut line shows the fade is triggered once per save.
        Assert.Single(game.Log.Split('\n'), line => line == "[animation] Fade FadeOut");
        Assert.Contains("Day created!", game.Log);
        JsonNode record = game.Db();
        Assert.Equal("Zoe" + game.Email.Substring(0, 6), (string)record["username"]);
        // The stored fields are gathered into one JsonObject so a single string comparison checks
        // all of them. The character "0" matches Card0.
        Assert.Equal("{\"character\":\"0\",\"day\":\"1\",\"coins\":\"0\",\"reputation\":\"0\",\"speed\":\"1\",\"dash\":\"False\",\"stamina\":\"1\"}",
            new JsonObject { ["character"] = (string)record["character"], ["day"] = (string)record["day"], ["coins"] = (string)record["Items"]["coins"],
                ["reputation"] = (string)record["Items"]["reputation"], ["speed"] = (string)record["Skills"]["speed"], ["dash"] = (string)record["Skills"]["dash"],
                ["stamina"] = (string)record["Skills"]["stamina"] }.ToJsonString());
    }

    [Fact]
    public void SavingRefusesAnEmptyNameNoCharacterAndATakenNameInAnyCase()
    {
        Game game = new Game();
        // Eight characters of the random email make a name no other run has taken.
        string taken = "Taken" + game.Email.Substring(0, 8);
        game.SignUp();
        // The first account takes the name by having it patched into its own record. A second
        // account is then signed up to try it.
        game.Db("", "{\"username\":\"" + taken + "\"}");
        game.Do("click LogOut");
        game.Email = "b" + game.Email;
        game.SignUp();
        game.Do("click Play");
        game.Until(() => Game.Shown("UsernamePanel"));
        // A name of only spaces counts as empty.
        game.Do("type Username   ", "click Save");
        Assert.Equal("NOTE: Username cannot be empty.", Game.Text("WarningLabel"));
        Assert.True(Game.Get<Outline>("Username").enabled);
        // No card has been picked yet, so a valid name is refused for the missing character
        // instead.
        game.Do("type Username Somebody", "click Save");
        Assert.Equal("NOTE: Please customize your character skin.", Game.Text("WarningLabel"));
        // The taken name is typed in lower case and is still refused, so the check ignores letter
        // case.
        game.Do("click Card4", "type Username " + taken.ToLowerInvariant(), "click Save");
        game.Until(() => Game.Text("WarningLabel") == "NOTE: Username already exists. Please choose another one.");
        // Two more seconds show the menu stays in scene 0 and the record keeps its empty username.
        game.Host.Frames(2f);
        Assert.Equal(0, Engine.loadedScene);
        Assert.Equal("", (string)game.Db()["username"]);
    }

    [Fact]
    public void BackLeavesTheNamePanelForThePlayPanel()
    {
        Game game = new Game();
        game.SignUp();
        game.Do("click Play");
        game.Until(() => Game.Shown("UsernamePanel"));
        game.Do("type Username Someone", "click Back");
        Assert.True(Game.Shown("PlayPanel") && !Game.Shown("UsernamePanel"));
        // Back clears the typed name, so reopening the panel starts blank.
        Assert.Equal("", Game.Get<TMP_InputField>("Username").text);
    }

    [Fact]
    public void ForgotPasswordSendsTheMailOrSaysWhatIsWrong()
    {
        Game game = new Game();
        game.SignUp();
        game.Do("click LogOut", "click Log In", "type ForgotEmail " + game.Email, "click ForgotPassword");
        // The test waits for the line the game logs once the reset request succeeds, then checks
        // that only the success message and icon show.
        game.Until(() => game.Log.Contains("Password reset email sent.2"));
        Assert.Equal("Password reset email sent! Check your inbox.", Game.Text("ForgotSuccess"));
        Assert.True(Game.Shown("ForgotSuccess") && Game.Shown("SuccessIcon") && !Game.Shown("ForgotNotification"));

        // "nobody" has no @, so the refusal appears at once without a request. The next case needs
        // the server's reply and so uses Until.
        game.Do("type ForgotEmail nobody", "click ForgotPassword");
        Assert.Equal("Please enter a valid email address.", Game.Text("ForgotNotification"));
        Assert.True(Game.Shown("ForgotNotification") && !Game.Shown("ForgotSuccess") && Game.Get<Outline>("ForgotEmail").enabled);
        game.Do("type ForgotEmail nobody" + game.Email, "click ForgotPassword");
        game.Until(() => Game.Shown("ForgotNotification"));
        Assert.Equal("This email doesn't have an account", Game.Text("ForgotNotification"));
    }

    [Fact]
    public void LogOutForgetsThePlayer()
    {
        Game game = new Game();
        game.SignUp();
        game.Do("click LogOut");
        Assert.True(Game.Shown("MainMenuPanel") && !Game.Shown("PlayPanel"));
        Assert.Equal("Player ID: ", Game.Text("PlayerID"));
        // Logging out is expected to remove the three keys, not merely blank them.
        Assert.False(PlayerPrefs.HasKey("user_localId") || PlayerPrefs.HasKey("user_idToken") || PlayerPrefs.HasKey("user_refreshToken"));
    }

    [Fact]
    public void RefreshStoresNewTokensAndARefusedOneLogsOut()
    {
        Game game = new Game();
        game.SignUp(true);
        string id = PlayerPrefs.GetString("user_idToken");
        string refresh = PlayerPrefs.GetString("user_refreshToken");
        game.Do("click RefreshToken");
        game.Until(() => game.Log.Contains("Token refreshed successfully."));
        // The tuples compare unequal if either token changed.
        Assert.NotEqual((id, refresh), (PlayerPrefs.GetString("user_idToken"), PlayerPrefs.GetString("user_refreshToken")));

        // A refresh token the server never issued. SetString writes it to the file the next Game
        // reuses.
        PlayerPrefs.SetString("user_refreshToken", "never-issued");
        game = new Game(game.Prefs);
        game.Do("click RefreshToken");
        // A refused refresh ends the session and returns to the main menu.
        game.Until(() => Game.Shown("MainMenuPanel"));
        Assert.False(Game.Shown("PlayPanel") || PlayerPrefs.HasKey("user_localId"));
    }

    [Fact]
    public void GetUserShowsThePlayersOwnPassword()
    {
        Game game = new Game();
        game.SignUp();
        game.Do("click GetUser");
        game.Until(() => Game.Get<TMP_InputField>("Experimental").text == "secret123");
        // "type Experimental" with no text clears the field, so the second wait shows TestPress
        // fills it again.
        game.Do("type Experimental", "click TestPress");
        game.Until(() => Game.Get<TMP_InputField>("Experimental").text == "secret123");
    }

    [Fact]
    public void QuitAsksTheHostToStop()
    {
        Game game = new Game();
        // Application.Quit in the stub only sets Engine.quitRequested. The test expects Execute to
        // return false for this click.
        Assert.False(game.Host.Execute("click Quit"));
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void SettingsSetAndSaveTheMixerAndQualityForTheNextStart()
    {
        Game game = new Game();
        game.Do("click SettingsButton");
        Assert.True(Game.Shown("SettingsPanel"));
        // Carriage returns are removed so the ending matches on either line-ending style.
        Assert.EndsWith("[sound] Click\n", game.Log.Replace("\r", ""));
        game.Do("set MusicSlider 0.1", "set SFXSlider 0.01", "set QualityDropdown 2", "click CloseSettings");
        Assert.False(Game.Shown("SettingsPanel"));
        Kit.Mixer.GetFloat("Music", out float music);
        Kit.Mixer.GetFloat("SFX", out float sfx);
        // The expected values equal 20·log10 of the slider values: 0.1 gives -20 and 0.01 gives
        // -40.
        Assert.Equal((-20.0, -40.0), (System.Math.Round(music, 2), System.Math.Round(sfx, 2)));
        Assert.Equal((0.1f, 0.01f, 2), (PlayerPrefs.GetFloat("user_music"), PlayerPrefs.GetFloat("user_sfx"), PlayerPrefs.GetInt("user_quality")));

        // The mixer and quality are changed by hand before the restart, so the checks after it can
        // only pass if the saved prefs are applied on start.
        Kit.Mixer.SetFloat("Music", 0f);
        QualitySettings.SetQualityLevel(0);
        game = new Game(game.Prefs);
        game.Host.Frame();
        Assert.Equal((0.1f, 2, 2), (Game.Get<Slider>("MusicSlider").value, Game.Get<TMP_Dropdown>("QualityDropdown").value, QualitySettings.GetQualityLevel()));
        Kit.Mixer.GetFloat("Music", out music);
        Assert.Equal(-20.0, System.Math.Round(music, 2));
    }

    [Fact]
    public void TheBackgroundTracksPlayInOrder()
    {
        Game game = new Game();
        // Waiting 94 and then 2 more seconds places the start of the second track between those
        // two times.
        game.Host.Frames(94f);
        Assert.DoesNotContain("BGMusicClip2", game.Log);
        game.Host.Frames(2f);
        Assert.Contains("[sound] BGMusicClip2", game.Log);
        game.Host.Frames(110f);
        // Substring(8) removes the "[sound] " prefix. Only the three background lines, in this
        // order, may appear in 206 seconds.
        Assert.Equal(new[] { "BGMusicClip1", "BGMusicClip2", "BGMusicClip3" }, game.Log.Split('\n').Where(line => line.StartsWith("[sound] BG")).Select(line => line.Substring(8).Trim()));
    }

    [Fact]
    public void PlayFadesOutOnceTheNameIsKnown()
    {
        Game game = new Game();
        game.SignUp();
        game.Db("", "{\"username\":\"Ann\"}");
        game.Do("click LogOut", "click Log In", "type LoginEmail " + game.Email, "type LoginPassword secret123", "click LoginConfirm");
        game.Until(() => PlayerPrefs.GetString("user_username") == "Ann");
        game.Host.Frame();
        Assert.False(Game.Get<Animator>("Fade").GetBool("FadeOut"));
        game.Do("click Play");
        // FadeOut is set by the click itself, with no frame run, because the name is already
        // cached.
        Assert.True(Game.Get<Animator>("Fade").GetBool("FadeOut"));
    }

    [Fact]
    public void TheResetButtonShowsOnlyWithAPlayer()
    {
        Game game = new Game();
        game.Host.Frame();
        // Any searches all of Engine.sceneObjects by name, so the inactive button is found and its
        // activeSelf can be read.
        Assert.False(Game.Any("ResetButton").activeSelf);
        game.SignUp();
        game.Do("click LogOut", "click Log In", "type LoginEmail " + game.Email, "type LoginPassword secret123", "click LoginConfirm");
        game.Until(() => Game.Shown("PlayPanel"));
        Assert.True(Game.Shown("ResetButton"));
    }
}
