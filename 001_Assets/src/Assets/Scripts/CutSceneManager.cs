/*
 * Plays cut scenes as coroutines run on a host MonoBehaviour. ProcessPlayCutScene pauses music,
 * waits for the internal sequence, and resumes music only when no cut scene still holds the
 * cameras. The internal coroutine gets the cut scene object from an Id-loaded prefab, a supplied
 * prefab, or an existing child of the root. It then blocks input, turns the cameras on, plays, and
 * undoes these steps in reverse, on failure as well. _playRequested counts callers in flight for
 * IsPlayingCutScene, while _cutSceneCount counts camera holders so that nested plays switch the
 * cameras only on the first enable and the last disable.
 */
using System.Collections;
using GameCommon.Data;
using UnityEngine;

public class CutSceneManager
{
  readonly MonoBehaviour _sceneObject;
  readonly GameObject _cutSceneRoot;
  int _cutSceneCount;
  int _playRequested;
  readonly Camera _cutSceneCamera;
  readonly Camera _cutSceneUiCamera;

  public CutSceneManager(MonoBehaviour sceneObject)
  {
    _sceneObject = sceneObject;
    _cutSceneRoot = GameObject.Find("CutScene Root");
  	GameObject cutSceneCameraGo = GameObject.Find("CutScene Camera");
    if(cutSceneCameraGo != null)
    {
      _cutSceneCamera = cutSceneCameraGo.GetComponent<Camera>();

      // 풀스크린이 아닌 경우 카메라를 줌아웃해서 컷신이 잘려서 보이지 않도록 한다.
      UiFitInfo uiFitInfo = UiUtility.GetUiFitInfo();
      float scaleH = (float)uiFitInfo.AffectedHeight / uiFitInfo.BaseHeight;
      // The base size 180 grows with the ratio of affected to base height, so a height of 800
      // against a base of 720 gives a size of about 200, and the scene is zoomed out rather than
      // cropped.
      _cutSceneCamera.orthographicSize = 180f * scaleH;
    }

    GameObject cutSceneUiCamera = GameObject.Find("CutSceneUI Camera");
    if(cutSceneUiCamera != null)
    {
      _cutSceneUiCamera = cutSceneUiCamera.GetComponent<Camera>();
    }
  }

  public bool IsPlayingCutScene { get { return _playRequested > 0; } }

  public IEnumerator ProcessPlayCutScene(CutSceneArgument arg)
  {
    ++_playRequested;

    //BGM 재생 중지
    AudioController.PauseMusic(0.5f);

    // The caller waits here until the whole internal sequence finishes, whether it succeeds or
    // fails.
    yield return _sceneObject.StartCoroutine(ProcessPlayCutSceneInteral(arg));

    // A count of zero means no other overlapping cut scene still has the cameras on, so music is
    // resumed only by the last one to finish.
    if (_cutSceneCount == 0)
    {
      //BGM 재생 시작
      AudioController.UnpauseMusic(0.5f);
    }
    // The decrement comes after the music check, so IsPlayingCutScene stays true until this caller
    // is fully done.
    --_playRequested;
  }

  IEnumerator ProcessPlayCutSceneInteral(CutSceneArgument arg)
  {
    if (_cutSceneRoot == null)
    {
      G.Logger.ErrorFormat("Cannot find CutScene Root");
      yield break;
    }

    // 먼저 GameObject를 로딩해서 CutSceneObject 컴포넌트를 얻어본다. 실패하면 곧바로 에러.
    CutSceneObject cutScene;
    GameObject cutSceneGameObj;

    // 신 ID가 없으면 프리팹 오브젝트를 사용한다.
    if (arg.Id == null || string.IsNullOrEmpty(arg.Id.ToString()))
    {
      // prefab도 없으면 이 경우도 Scene Root에서 찾아본다.
      if (arg.Prefab == null)
      {
        // With neither an Id nor a prefab, an object already placed under the root is used, and it
        // is destroyed at the end just like a loaded one.
        cutScene = _cutSceneRoot.GetComponentInChildren<CutSceneObject>();
        if (cutScene == null)
        {
          G.Logger.ErrorFormat("Need CutSceneId or CutScenePrefab to play CutScene");
          yield break;
        }

        cutSceneGameObj = cutScene.gameObject;
      }
      else
      {
        // Unlike the Id path, this instance is not parented under the cut scene root.
        cutSceneGameObj = GameObject.Instantiate(arg.Prefab) as GameObject;
        if (cutSceneGameObj == null)
        {
          G.Logger.ErrorFormat("Cannot instantiate CutScene Prefab");
          yield break;
        }
        cutScene = cutSceneGameObj.GetComponent<CutSceneObject>();
      }

      // 프리팹은 CutSceneReourceManager의 CutSceneProvider를 사용하지 않는 것으로 한다.
      // 인스턴스를 반환해 줘봐야 스크립트에서 활용법이 마땅치 않다 ^_^
    }

    // Cut Scene 리소스를 로드해서 인스턴스를 Root 밑에 child로 붙인다.
    else
    {
      var cutSceneArg = new ResourceRequest<GameObject> { Id = arg.Id };
      // The loader hands back its object through cutSceneArg.Result rather than a return value.
      yield return _sceneObject.StartCoroutine(G.ResourceManager.ProcessLoadCutScenePrefab(cutSceneArg));

      cutSceneGameObj = cutSceneArg.Result;
      if (cutSceneGameObj == null)
      {
        arg.IsSucceeded = false;
        G.Logger.ErrorFormat("Cannot instantiate CutScene Prefab");
        yield break;
      }

      cutSceneGameObj.transform.parent = _cutSceneRoot.transform;
      cutScene = cutSceneGameObj.GetComponent<CutSceneObject>();
    }

    // Both the prefab path and the Id path can reach this point without the component, so the
    // created object is destroyed here.
    if (cutScene == null)
    {
      arg.IsSucceeded = false;
      DestroyCutSceneGameObject(ref cutSceneGameObj);
      G.Logger.ErrorFormat("Cannot get CutSceneObject component");
      yield break;
    }

    // UI를 막는다.
    G.UiManager.ShowInputBlocker();

    // CutSceneCamera를 활성화한다

    if (!EnableCutSceneCamera(true))
    {
      arg.IsSucceeded = false;
      G.UiManager.HideInputBlocker();
      DestroyCutSceneGameObject(ref cutSceneGameObj);
      G.Logger.ErrorFormat("Cannot Turn On CutScene Camera");
      yield break;
    }

    // 컷신을 실행한다.
    yield return _sceneObject.StartCoroutine(cutScene.ProcessPlayCutScene(arg));
    // The cut scene object reports failure by setting arg.IsSucceeded.
    if (!arg.IsSucceeded)
    {
      EnableCutSceneCamera(false);
      G.UiManager.HideInputBlocker();
      DestroyCutSceneGameObject(ref cutSceneGameObj);
      G.Logger.ErrorFormat("CutSceneObject.ProcessPlayCutScene() Failed");
      yield break;
    }

    // CutSceneCamera를 비활성화한다.
    if (!EnableCutSceneCamera(false))
    {
      arg.IsSucceeded = false;
      G.UiManager.HideInputBlocker();
      DestroyCutSceneGameObject(ref cutSceneGameObj);
      G.Logger.ErrorFormat("Cannot Turn Off CutScene Camera");
      yield break;
    }

    // UI 블럭 해제한다.
    G.UiManager.HideInputBlocker();

    DestroyCutSceneGameObject(ref cutSceneGameObj);
  }

  /// <summary>
  /// A disable decrements before the zero test and an enable increments after it, so the cameras
  /// switch only on transitions: the first enable sees 0 and turns them on, giving 1; a second
  /// enable sees 1 and only counts up to 2; the last disable brings the count to 0 and turns them
  /// off. It returns false only when a switch is due and a camera is missing, and a disable has
  /// already decremented the count by then.
  /// </summary>
  bool EnableCutSceneCamera(bool enable)
  {
    if (!enable)
    {
      _cutSceneCount--;
    }

    if (_cutSceneCount == 0)
    {
      if (_cutSceneCamera == null || _cutSceneUiCamera == null)
      {
        return false;
      }

      _cutSceneCamera.enabled = enable;
      _cutSceneUiCamera.enabled = enable;
    }

    if (enable)
    {
      _cutSceneCount++;
    }

    return true;
  }

  /// <summary>
  /// Object.Destroy only takes effect at the end of the frame, so detaching first removes the
  /// object from the root's hierarchy right away.
  /// </summary>
  void DestroyCutSceneGameObject(ref GameObject go)
  {
    go.transform.parent = null;
    GameObject.Destroy(go);
  }
}
