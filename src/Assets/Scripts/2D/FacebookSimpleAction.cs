/*
 * Social-network button. Its texture follows the current language and, when a logged-out image is
 * set and a Social instance exists, also the connection state. Pressing it either disconnects, or
 * posts, invites, connects and moves to another scene. languages is paired by index with images
 * and loggedOutImages, and the default textures are used when no language matches. The touch
 * interface runs ActionSelected only when reactOnTouchDirectly is set; otherwise it must be called
 * from elsewhere.
 */
using UnityEngine;

public class FacebookSimpleAction : MonoBehaviour, TouchGesture.ITouchGesture
{

    public bool connect, post, invite;
    public string nextScene = string.Empty, nextSceneContinue = string.Empty;
    public string socialDataString = "social", gameDataString = "game";
    public bool disconnectWhenConnected;
    public GameObject postReceiver;
    public string caption, description, name, image, link, iOSLink;
    public int addCoinsInPost = 1;
    public Texture[] images;
    public string[] languages;
    public Texture defaultImage, loggedOutDefaultImage;
    public bool reactOnTouchDirectly;
    public Texture[] loggedOutImages;
    public TextMonitor coins;

    protected bool loggedOut;

    protected bool firstStart = true;

    protected void Start()
    {
        if (defaultImage == null)
        {
            return;
        }

        // Connection-dependent textures are chosen by Update, which forces a first pass through
        // firstStart.
        if (loggedOutDefaultImage != null && Social.instance != null)
        {
            this.Update();
            return;
        }

        var sel = (LanguageSelector) MySceneManager.getCurrent().internationalization;
        string cur = sel.currentLanguage().lang;

        Texture tex = defaultImage;

        for (int i = 0; i < languages.Length; ++i)
        {
            if (languages[i] == cur)
            {
                tex = images[i];
                break;
            }
        }

        GetComponent<Renderer>().material.mainTexture = tex;
    }

    protected void Update()
    {
        if (loggedOutDefaultImage == null || Social.instance == null)
        {
            return;
        }

        bool state = Social.instance.isConnected();

        // state equals loggedOut exactly when the connection flipped since the last pass:
        // connected while flagged logged out, or the reverse.
        if (state == loggedOut || firstStart)
        {
            firstStart = false;

            loggedOut = !state;
            var sel = (LanguageSelector) MySceneManager.getCurrent().internationalization;
            string cur = sel.currentLanguage().lang;

            Texture tex = loggedOut ? loggedOutDefaultImage : defaultImage;

            for (int i = 0; i < languages.Length; ++i)
            {
                if (languages[i] == cur)
                {
                    tex = loggedOut ? loggedOutImages[i] : images[i];
                    break;
                }
            }

            GetComponent<Renderer>().material.mainTexture = tex;
        }
    }

    void TouchGesture.ITouchGesture.act()
    {
        if (reactOnTouchDirectly)
        {
            ActionSelected();
        }
    }

    public void ActionSelected()
    {
        // A connected player with disconnectWhenConnected set only disconnects; nothing else in
        // this method runs.
        if (disconnectWhenConnected && !loggedOut)
        {
            Social.instance.disconnect();
        }
        else
        {
            if (post)
            {
                // On completion the optional receiver gets "posted" whatever the outcome. Coins
                // are added and finalized only on success, for example 1 coin with the default
                // addCoinsInPost.
                System.Action<bool> cb = (bool success) =>
                    {
                        if (postReceiver != null)
                        {
                            postReceiver.SendMessage("posted", SendMessageOptions.DontRequireReceiver);
                        }

                        Debug.Log("POST: " + success + " " + addCoinsInPost);

                        if (success && coins != null)
                        {
                            coins.extraPoints += addCoinsInPost;
                            coins.finalize();
                        }
                    };

                if (Social.instance != null)
                {
                    Social.instance.post(caption, description, name, image, link, cb);
                }
            }

            // Post and invite are independent, so both may run; choosing invite skips the
            // social-data update and the scene change below.
            if (invite)
            {
                Social.instance.invite(link, image);
            }
            else
            {
                var scene = MySceneManager.getCurrent();

                var dataSocial = (Social.SocialData) scene.data[socialDataString].data;

                if (connect)
                {
                    Social.instance.connect();
                }

                // Marks the connection prompt as shown and signals the change whether or not
                // connect is set.
                dataSocial.showedConnection = true;
                dataSocial.change();

                if (!string.IsNullOrEmpty(nextScene) && scene.manager != null)
                {
                    // With nextSceneContinue set, a game save with an account redirects to that
                    // scene. The game data comes from the scene found through this transform,
                    // while the social data comes from the current scene.
                    if (!string.IsNullOrEmpty(nextSceneContinue))
                    {
                        var dataGame = (GameData) SwapScene.GetScene(transform).data[gameDataString].data;
                        if (dataGame.withAccount)
                        {
                            nextScene = nextSceneContinue;
                        }
                    }

                    scene.manager.loadScene(nextScene);
                }
            }
        }
    }
}
