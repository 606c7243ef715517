/*
 * Holds one sound effect instance per player sound, resolved through reference parameters. Init
 * releases any previous instances and fetches one for each entry in SoundParamNames, and Release
 * disposes them all. Play and Stop index the dictionary directly, so they throw
 * KeyNotFoundException before Init or after Release.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
    public class PlayerSounds
    {
        public enum Sound
        {
            Swap,
            StandUp,
            SitDown,
            ZoomIn,
            ZoomOut,
            Step,
            HitWhileBombPlanting,
            UseMedkit,
            ZoomSlide,
        }

        /// <summary>
        /// Each enum value maps to a reference parameter whose string value is the effect name; for
        /// example, Step reads "running".
        /// </summary>
        private Dictionary<Sound, string> SoundParamNames = new Dictionary<Sound, string>()
        {
            { Sound.Swap, "swap_weapons" },
            { Sound.StandUp, "stand_up" },
            { Sound.SitDown, "sit_down" },
            { Sound.ZoomIn, "zoom_in" },
            { Sound.ZoomOut, "zoom_out" },
            { Sound.Step, "running" },
            { Sound.HitWhileBombPlanting, "hit_while_bomb_planting" },
            { Sound.UseMedkit, "player_use_medkit" },
            { Sound.ZoomSlide, "player_scope_zoom" },
        };

        private Dictionary<Sound, ISoundEffectInstance> _sounds = new Dictionary<Sound, ISoundEffectInstance>();

        public void Init()
        {
            Release();
            foreach (var pair in SoundParamNames)
            {
                AddSound(pair.Key, pair.Value);
            }
        }

        public void Release()
        {
            foreach (var sound in _sounds.Values)
            {
                sound.Dispose();
            }
            _sounds.Clear();
        }

        public void Play(Sound sound)
        {
            // Stopped first, so playing a sound that is already playing restarts its single
            // instance.
            _sounds[sound].Stop();
            _sounds[sound].Play();
        }

        public void Stop(Sound sound)
        {
            _sounds[sound].Stop();
        }

        private void AddSound(Sound sound, string paramName)
        {
            var effectName = PlayerRef.GetString(Env.play.reference, paramName);
            _sounds[sound] = SoundManager.SoundManager.Instance.GetEffectInstance(effectName);
        }
    }
}
