/*
 * Adds two development-test coroutines to GameScene. ProcessProfiling writes a CSV row each second
 * of fixed time, recording frame rate, monster, particle and tween counts, until the scene's
 * object is deactivated. ProcessSkillTest fires each party character's active skill in turn every
 * five seconds and never ends. Both must be started with StartCoroutine, because their waits run
 * as nested coroutines on the same GameScene.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

public static class GameSceneExtension_PerformanceTest
{
    public static IEnumerator ProcessProfiling(this GameScene gameScene)
    {
        var fps = gameScene.GetComponent<Fps>();
        float startTime = Time.fixedTime;

        // The stage id, monster lifetime setting and current UTC file time go into the name, so
        // each run writes a new file.
        string path = Application.persistentDataPath +
                      string.Format(
                          "/PerformanceLog_{0}_{1}_{2}.csv",
                          G.GameContext.StageId,
                          G.GameContext.DevTestMode.MonsterLifeTime,
                          System.DateTime.Now.ToFileTimeUtc()
                      );

        using (var writer = new StreamWriter(path))
        {
            // Rows reach the file as each is written, rather than only when the writer is
            // disposed.
            writer.AutoFlush = true;
            writer.WriteLine("{0}", G.GameContext.StageId);
            writer.WriteLine(
                "Time, Fps, FpsMin, TotalMonster, ParticleComponent, ParticleObject, MaxParticleLife, Hotween");

            GameObject go = gameScene.gameObject;
            // Deactivating the scene object ends the loop after the current wait, which closes the
            // writer.
            while (go.activeSelf)
            {
                yield return gameScene.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(1f));

                float time = Time.fixedTime - startTime;
                float fpsAvg = fps.LastFps;
                float fpsMin = fps.LastFpsMin;
                int monsterCount = gameScene.Controller.WaveManager.GetSpawnedMonsters().Count();
                // Counts every ParticleSystem in the scene, while the next line takes only the
                // active pooled particles.
                int particleComponentCount = Object.FindObjectsOfType<ParticleSystem>().Count();
                ParticleSystem[] particleObjectCount = SpawnPoolUtil.GetActiveObjects<ParticleSystem>("Particle").ToArray();
                float maxParticleLifeDuration = 0f;
                foreach (var particle in particleObjectCount)
                {
                    float life = ParticleUtil.GetMaxLifeDuration(particle);
                    if (life > maxParticleLifeDuration)
                    {
                        maxParticleLifeDuration = life;
                    }
                }
                int hotweenCount = Holoville.HOTween.HOTween.totTweens;

                string contents = string.Format(
                    "{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}",
                    time,
                    fpsAvg,
                    fpsMin,
                    monsterCount,
                    particleComponentCount,
                    particleObjectCount.Length,
                    maxParticleLifeDuration,
                    hotweenCount
                );
                writer.WriteLine(contents);
            }
        }
    }

    public static IEnumerator ProcessSkillTest(this GameScene gameScene)
    {
        int index = 0;

        while (true)
        {
            yield return gameScene.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(5f));

            var skill = gameScene.Controller.Party.GetCharacters().ElementAt(index).ActiveSkill;
            skill.Reinit(true);
            skill.Use(null);

            ++index;
            // Modulo by the party size, read fresh each pass, wraps the index: with 3 characters
            // it cycles 0, 1, 2, 0.
            index %= gameScene.Controller.Party.GetCharacters().Count();
        }
    }
}
