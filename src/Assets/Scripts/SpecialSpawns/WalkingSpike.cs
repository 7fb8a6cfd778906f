/*
 * Leaves a trail of pooled spikes. Every stayDuration the current spike in the ring is moved to
 * this object's pose and switched on, and the next one is switched off.
 */
using UnityEngine;

public class WalkingSpike : MonoBehaviour
{
    public Switchable spikePrefab;
    public float stayDuration;
    public int nSpikes = 2;

    float _stayTimer;
    Switchable[] _spikes;
    int _offSpike;

    // Use this for initialization
    public void Start()
    {
        _spikes = new Switchable[nSpikes];
        for (int i = 0; i < nSpikes; i++)
        {
            _spikes[i] = Instantiate(spikePrefab);
            _spikes[i].SetState(false);
        }
        _stayTimer = stayDuration;
        _offSpike = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        _stayTimer -= Time.deltaTime;

        if (_stayTimer < 0)
        {
            _stayTimer = stayDuration;

            _spikes[_offSpike].transform.position = this.transform.position;
            _spikes[_offSpike].transform.rotation = this.transform.rotation;
            _spikes[_offSpike].TurnOn();

            // With nSpikes spikes, the nSpikes - 1 latest placements stay on. For example, with 3
            // spikes, placing spike 1 turns off spike 2, the oldest.
            _offSpike = (_offSpike + 1) % _spikes.Length;
            _spikes[_offSpike].TurnOff();
        }
    }
}
