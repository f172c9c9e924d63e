/*
 * Development scene that plays one cut scene at start, through the shared cut scene manager, using
 * the id and prefab set in the Inspector.
 */
using UnityEngine;

/**
 * Inspector 에서 Scene 에 접근하기 위한 클래스
 */
public class DevCutScene : SceneObject
{
    public string CutSceneId;
    public GameObject CutScenePrefab;

    protected void Awake()
    {
        OnActive();
        OfflineHelper.Init();
    }

    protected void Start()
    {
        OnStart();
        StartCoroutine(G.CutSceneManager.ProcessPlayCutScene(new CutSceneArgument { Id = CutSceneId, Prefab = CutScenePrefab }));
    }

    protected void Update()
    {
        OnUpdate();
    }
}
