/*
 * Shows another user's profile and their normal teams as swipeable pages over a layered background
 * that scrolls with the pages. On a forward show the page resets and then gets the data in one of
 * two ways: it fetches the visited user's data (NPCs from the local table, others through a server
 * call), or, with no communicator, it builds the data from the player's own state. Both routes end
 * in SetUserVisitData, which stores the data, sizes the page control, copies profile fields into
 * the digest cache entry and starts the background load. The page control callbacks wired in Awake
 * then fill each team page, show or hide the arrows and drive the parallax, and they return early
 * or hide controls while no data is set.
 */
using System.Collections;
using System.Linq;
using Core;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public class MainScene_Visit : PageItem
{
    public override string Title { get { return Nls.Str("친구 방문"); } }
    
    /// <summary>
    /// Passed as the show parameter; Uid names the user to visit.
    /// </summary>
    public class Argument
    {
        public int Uid;
    }

    public VisitSceneAccessor Accessor;
    public Color BackgroundBlendColor;    

    private UserVisitData _userData;
    /// <summary>
    /// Index of the team page last reported by OnTeamPageChanged; used to find the team behind a
    /// clicked portrait.
    /// </summary>
    private int _currentTeamIdx;

    protected void Awake()
    {
        // Subscribed once in Awake, so Accessor must already be set when Awake runs.
        Accessor.PageControl.OnPageShow += OnTeamPageShow;
        Accessor.PageControl.OnPageChanged += OnTeamPageChanged;
        Accessor.PageControl.OnPageChanging += OnTeamPageChanging;
    }

    public override void OnPageLoad()
    {
        // Hidden until ProcessLoadBackground has finished every layer.
        Accessor.Background.SetActive(false);
    }

    public override void OnPageShow(object parameter, bool forward)
    {
        // Returning to this page keeps the data and pages already shown; only forward navigation
        // reloads.
        if(!forward)
            return;

        _userData = null;
        _currentTeamIdx = 0;
        
        Accessor.PageControl.Clear();
        Accessor.ProfileCard.SetActive(false);
        Accessor.PageControl.SetPageSize(1);
        Accessor.PageControl.SetPage(0);
        
        if (G.Comm != null)
        {
            // A missing argument leaves the page empty: the profile card stays hidden and no
            // request starts.
            var arg = (Argument)parameter;
            if (arg != null)
                StartCoroutine(ProcessGetUserVisitData(arg.Uid));
        }
        else
        {
            ProcessGetOfflineUserVisitData();
        }

    }

   

    private IEnumerator ProcessGetUserVisitData(int uid)
    {
        // NPC uids are answered from the local table, with no server request.
        Npc npc = Npc.IsNpcUid(uid) ? Npc.Table[Npc.GetIdFromUid(uid)] : null;
        if (npc != null)
        {
            SetUserVisitData(npc.GetUserVisitData());
            yield break;
        }
        
        var call = new Communicator.Call(new PqGetUserVisitData { Uid = uid });
        // Sent with NoErrorDialog; a negative reply code is handled below by going back and
        // showing a message, while a non-negative code with no user data changes nothing.
        yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));
        if (call.Reply.Code >= 0)
        {
            var pr = (PrGetUserVisitData)call.Reply.Message;
            if (pr != null && pr.UserData != null)
            {            
                // The digest cache entry for this uid is awaited first, so SetUserVisitData and
                // portrait clicks can look it up.
                yield return StartCoroutine(G.UserDigestCache.Ensure(uid.Yield(), UserDigestCache.DataType.Others));
                SetUserVisitData(pr.UserData);
            }
        }
        else
        {
            GoBack();
            UiMessageBox.ShowMessageBox(Nls.Str("정보를 읽어오지 못했습니다"), Nls.Str("방문"));
        }
    }

    private void ProcessGetOfflineUserVisitData()
    {
        var user = new UserVisitData();
        user.Name = G.Uc.User.Name;
        user.Rank = G.Uc.User.Rank;
        user.VipLevel = G.Uc.User.VipLevel;
        user.Comment = G.Uc.User.Comment;
        user.Teams = new System.Collections.Generic.List<UserVisitData.Team>();
        foreach (var kv in G.Uc.Teams)
        {
            var team = new UserVisitData.Team
            {
                TeamId = kv.Key,
                Name = kv.Value.Name,
                Characters = kv.Value.Members.Select(m => m != 0 ? new UserVisitData.Team.Character()
                    {
                        ItemId = m,
                        CharacterId = G.Uc.GetItem(m).CharacterId,
                        Level = G.Uc.GetItem(m).Level,
                        PowerLevel = G.Uc.GetItem(m).PowerLevel
                    } : new UserVisitData.Team.Character())
                    .ToList()
            };

            user.Teams.Add(team);
        }
        user.MainTankId = GameRule.Data.TankInitial;
        SetUserVisitData(user);
    }
    private void SetUserVisitData(UserVisitData userData)
    {
        _userData = userData;
        RefreshProfileInfo();

        // One page per normal team; the digest copy below keeps the cached profile in step with
        // the data just received.
        Accessor.PageControl.SetPageSize(_userData.NormalTeams.Count());
        Accessor.PageControl.SetPage(0);

        var cache = G.UserDigestCache.Get(userData.Uid);
        if (cache != null)
        {
            cache.Comment = userData.Comment;
            cache.CommentModifyTime = userData.CommentModifyTime;
            cache.EndlessLastLeagueId = userData.EndlessLastLeagueId;
            cache.LastOnlineTime = userData.LastOnlineTime;
            cache.MainStage = userData.MainStage;
            cache.MainTankId = userData.MainTankId;
            cache.PhotoUrl = userData.PhotoUrl;
            cache.Rank = userData.Rank;
            cache.VipLevel = userData.VipLevel;
            cache.Level = userData.Level;
        }
        StartCoroutine(ProcessLoadBackground());

        Accessor.GroupFriendRequestButton.gameObject.SetActive(
            FriendTaskProcessor.CheckSendRequest(userData.Uid, FriendRequestType.Group) == ResultCode.Ok);
    }

    private void RefreshProfileInfo()
    {
        Accessor.ProfileCard.SetActive(true);
        Accessor.ProfileCard.GetComponent<ProfileBar_Visit>().UserData = _userData;
    }

    private IEnumerator ProcessLoadBackground()
    {
        var blendColor = BackgroundBlendColor;
        // The widget colour uses full alpha while the material's _Opacity takes the inspector
        // alpha, so opacity is passed to the shader rather than through the widget colour.
        blendColor.a = 1.0f;
        // Each layer is reloaded only when its texture is missing or has a different name, so
        // revisiting the same tank reuses the loaded textures.
        if (Accessor.Background_Village.mainTexture == null || Accessor.Background_Village.mainTexture.name != "Village")
        {
            var arg = new ResourceRequest<Texture2D> { Id = "Village" };
            yield return StartCoroutine(G.ResourceManager.ProcessLoadLobbyBackground(arg));

            var mat = new Material(Shader.Find("Unlit/Transparent Colored (OverlayBlend)")) 
                { mainTexture = arg.Result };
            mat.SetFloat("_Opacity", BackgroundBlendColor.a);

            Accessor.Background_Village.material = mat;
            Accessor.Background_Village.color = blendColor;
        }
        
        // With MainTankId 3 the layer loads the texture named TankPreview_3.
        int tankId = (_userData != null) ? _userData.MainTankId : GameRule.Data.TankInitial;
        string tankBackgroundName = string.Format("TankPreview_{0}", tankId);
        if (Accessor.Background_Tank.mainTexture == null || Accessor.Background_Tank.mainTexture.name != tankBackgroundName)
        {
            var arg = new ResourceRequest<Texture2D> { Id = tankBackgroundName };
            yield return StartCoroutine(G.ResourceManager.ProcessLoadLobbyBackground(arg));

            var mat = new Material(Shader.Find("Unlit/Transparent Colored (OverlayBlend)"))
                { mainTexture = arg.Result };
            mat.SetFloat("_Opacity", BackgroundBlendColor.a);

            Accessor.Background_Tank.material = mat;
            Accessor.Background_Tank.color = blendColor;
        }

        if (Accessor.Background_Fixed.mainTexture == null || Accessor.Background_Fixed.mainTexture.name != "Fixed")
        {
            var arg = new ResourceRequest<Texture2D> { Id = "Fixed" };
            yield return StartCoroutine(G.ResourceManager.ProcessLoadLobbyBackground(arg));
            // This layer keeps its current material and only swaps the texture.
            Accessor.Background_Fixed.mainTexture = arg.Result;
        }

        Accessor.Background.SetActive(true);
    }

    private void OnTeamPageChanging(int pageIndex, float scrollAmount)
    {
        // Page index plus a scroll clamped to ±1 gives a fractional position; at page 1 scrolled
        // 0.5 the village sits at x = 35 and the tank at x = 5, so the tank layer moves twice as
        // far per page.
        float amount = pageIndex + Mathf.Clamp(scrollAmount, -1f, 1f);
        Accessor.Background_Village.transform.SetLocalPositionX(-amount * 20 + 65);
        Accessor.Background_Tank.transform.SetLocalPositionX(-amount * 40 + 65);
    }

    private void OnTeamPageShow(int pageIndex, GameObject page)
    {
        if (_userData == null)
            return;

        // The page index is mapped to a team id, which then indexes the Teams list directly.
        byte teamId = GameRule.Data.GetTeamId(UserTeamType.Normal, (byte)pageIndex);
        var team = _userData.Teams[teamId];
        var titleLabel = Utility.FindChildComponent<UILabel>(page, "TitleLabel");
        if (string.IsNullOrEmpty(team.Name))
            titleLabel.text = Nls.Format("팀 {0}", team.TeamId);
        else
            titleLabel.text = team.Name;

        var group = page.transform.Find("Characters").gameObject;
        Utility.DestroyChildAll(group);

        const int startX = 270;
        // Four slots 270 apart centred on zero: x = -405, -135, 135, 405; x advances even for
        // empty slots, so each character keeps its slot position.
        float x = -3 * startX * 0.5f;
        for (int i = 0; i < 4; ++i)
        {
            var item = team.Characters[i];
            if (item != null && item.CharacterId != 0)
            {
                var child = NGUITools.AddChild(group, Accessor.CharacterStandeeTemplate.gameObject);
                child.SetActive(true);
                child.transform.localPosition = new Vector3(x, 0, 0);
                // The bound slot index is read back in OnPotraitButtonClick; the last SetCharacter
                // argument is true only for slot 0.
                child.BindOnClick(OnPotraitButtonClick, i);
                // Drags on a standee are forwarded to the page control so swiping still works over
                // the characters.
                child.GetComponent<UIDragForwarder>().Target = Accessor.PageControl;
                child.GetComponent<CharacterStandeeTemplate>().SetCharacter(item.CharacterId, item.Level, i == 0);
            }
            x += startX;
        }
    }

    private void OnTeamPageChanged(int pageIndex, GameObject page)
    {
        if (_userData == null)
        {
            Accessor.TeamLeftArrow.gameObject.SetActive(false);
            Accessor.TeamRightArrow.gameObject.SetActive(false);
            return;
        }

        _currentTeamIdx = pageIndex;

        Accessor.TeamLeftArrow.gameObject.SetActive(_currentTeamIdx > 0);
        // With three teams, page 0 shows only the right arrow and page 2 only the left.
        Accessor.TeamRightArrow.gameObject.SetActive(_currentTeamIdx < _userData.NormalTeams.Count() - 1);
    }

    private void OnPotraitButtonClick(GameObject sender)
    {
        var index = sender.GetBoundParameter<int>();

        // The dialog needs the cached digest; without an entry the click does nothing.
        var userData = G.UserDigestCache.Get(_userData.Uid);
        if (userData == null)
            return;
        var character = _userData.Teams[_currentTeamIdx].Characters[index];
        if (character.CharacterId == 0)
            return;
        
        var d = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        if (d != null)
            ((CharacterDetailDialog)d.Dialog).SetFriend(userData, character);
    }

    public void OnGroupRequestButtonClick()
    {
        if (_userData != null)
        {
            // The completion callback hides the button.
            FriendTaskProcessor.SendRequest(_userData.Uid, _userData.Name, FriendRequestType.Group, (a) => Accessor.GroupFriendRequestButton.gameObject.SetActive(false));
        }
    }   
}
