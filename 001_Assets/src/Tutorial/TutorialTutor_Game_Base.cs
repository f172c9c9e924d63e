using UnityEngine;
using System.Collections;

using Common.Logging;

public abstract class TutorialTutor_Game_Base : MonoBehaviour
{
    /// <summary>
    /// One static logger shared by every subclass.
    /// </summary>
    protected static readonly ILog _logger = LogManager.GetLogger("Tutorial");

    /// <summary>
    /// Each subclass supplies the tutorial as a coroutine driven by the given tutorGame.
    /// </summary>
    public abstract IEnumerator StartTutorial(TutorialTutor_Game tutorGame);

    /// <summary>
    /// Does nothing unless a subclass overrides it.
    /// </summary>
    protected virtual void SetGameControllListener(TutorialGameControlListner listener) {}
}
