/*
 * Plays a unit's sound effects by clip name through SoundEffectsManager. Ability, attack and death
 * sounds are relayed to other clients. Every Play and Stop call returns at once when its clip name
 * is empty. When the local client is master, it queues an RPC of the same method to Others before
 * playing locally, so remote copies play the sound too. The spawn sound stays local only.
 */
using UnityEngine;

public class AudioEffectsController : MonoBehaviour
{
	public string AbilityAudio;
	public string SpawnAudio;
	public string AttackAudio;
	public string DeathAudio;

	/// <summary>
	/// Holds the source returned for the ability sound so it can be stopped or replayed. It is
	/// dropped once it stops playing, so the next call requests a fresh source.
	/// </summary>
	private AudioSource AbilityAudioSource;

	public void PlayAbilityAudio()
	{
		if (AbilityAudio == string.Empty)
			return;
		if (AbilityAudioSource != null)
		{
			if (AbilityAudioSource.isPlaying == false)
			{
				AbilityAudioSource = null;
			}
		}
		if (AbilityAudioSource == null)
		{
			if (SoundEffectsManager.Instance)
			{
				if (My_Network.NetworkMethods.IsMaster())
					My_Network.RPCManager.Instance.AddCall(transform.name, "PlayAbilityAudio", "Others");
				AbilityAudioSource = SoundEffectsManager.Instance.CallSoundFX(AbilityAudio);
			}
		}
		else
		{
			if (My_Network.NetworkMethods.IsMaster())
				My_Network.RPCManager.Instance.AddCall(transform.name, "PlayAbilityAudio", "Others");
			// A reused source replays only while SFXs is on.
			if (SoundEffectsManager.Instance && SoundEffectsManager.Instance.SFXs == true)
			{
				AbilityAudioSource.Play();
			}
		}
	}

	public void StopAbilityAudio()
	{
		if (AbilityAudio == string.Empty)
			return;
		if (AbilityAudioSource != null)
		{
			if (My_Network.NetworkMethods.IsMaster())
				My_Network.RPCManager.Instance.AddCall(transform.name, "StopAbilityAudio", "Others");
			AbilityAudioSource.Stop();
			AbilityAudioSource = null;
		}
	}

	public void PlaySpawnAudio()
	{
		if (SpawnAudio == string.Empty)
			return;
		if (SoundEffectsManager.Instance)
		{
			SoundEffectsManager.Instance.CallSoundFX(SpawnAudio);
		}
	}

	public void PlayAttackAudio()
	{
		if (AttackAudio == string.Empty)
			return;
		if (My_Network.NetworkMethods.IsMaster())
			My_Network.RPCManager.Instance.AddCall(transform.name, "PlayAttackAudio", "Others");
		if (SoundEffectsManager.Instance)
		{
			SoundEffectsManager.Instance.CallSoundFX(AttackAudio);
		}
	}

	public void PlayDeathAudio()
	{
		if (DeathAudio == string.Empty)
			return;
		if (My_Network.NetworkMethods.IsMaster())
			My_Network.RPCManager.Instance.AddCall(transform.name, "PlayDeathAudio", "Others");
		if (SoundEffectsManager.Instance)
		{
			SoundEffectsManager.Instance.CallSoundFX(DeathAudio);
		}
	}
}
