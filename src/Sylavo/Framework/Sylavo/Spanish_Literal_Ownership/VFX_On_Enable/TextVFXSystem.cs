/*
 * Plays a timed sequence of translated text popups, each shown by a pooled TextVFX placed one line
 * further from an anchor. Play restarts a coroutine that waits each entry's delay, then passes the
 * text and its index to PlayText. PlayText reuses an idle instance or instantiates a new one. The
 * coroutine handle is the playing state that IsPlaying reads and Stop clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextVFXSystem : MonoBehaviour, IReusable
{
    [System.Serializable]
    public struct TextAndTime
    {
        [TranslationID]
        [SerializeField]
        string toPrint;
        public float time;
        public string TranslatedText=> Translate.Get(toPrint);
    }
    public TextVFX prefab;
    public Transform where;
    public Vector3 padding;
    public Vector3 lineSize;
    public TextAndTime[] textsAndTimes;
    List<TextVFX> _instances;
    List<TextVFX> Instances
    {
        get
        {
            if ( _instances==null)
            {
                _instances = new List<TextVFX>(1);
            }
            return _instances;
        }
    }
    void Reset()
    {
        where = transform;
    }
    /// <summary>
    /// Instances are never removed, so the list only grows when every instance is still playing.
    /// </summary>
    void PlayText(string toPrint, int index)
    {
        foreach (TextVFX instance in Instances)
        {
            if(!instance.IsPlaying())
            {
                StartInstance(instance, toPrint, index);
                return;
            }
        }
        StartInstance(CreateInstance(prefab), toPrint, index);
    }

    TextVFX CreateInstance(TextVFX prefab)
    {
        TextVFX response = Instantiate(prefab);
        Instances.Add(response);
        return response;
    }
    void StartInstance(TextVFX instance, string print, int index)
    {
        Quaternion view = Quaternion.identity;
        if (Camera.main!=null)
        {
            view = Camera.main.transform.rotation;
        }
        instance.MakeItReusable();
        instance.SetText(print);
        // Offsets follow the camera's rotation; with identity rotation, padding (0,1,0), lineSize
        // (0,-0.5,0) and index 2, the text lands exactly on where.position.
        instance.transform.position = where.position+view*padding+view*lineSize*index;
        instance.Play();
    }

    public bool IsPlaying()
    {
        return coroutine != null;
    }

    public void MakeItReusable()
    {
    }
    Coroutine coroutine=null;

    public void Play()
    {
        Stop();
        coroutine =StartCoroutine(PlayRoutine());
    }
    void OnDisable()
    {
        // Deactivating the GameObject halts the coroutine while enabled stays true, so the handle
        // is cleared to keep IsPlaying accurate.
        if (enabled)
            coroutine = null;
    }
    public event IReusableEvent OnFinish;

    IEnumerator PlayRoutine()
    {
        for (int i = 0, len = textsAndTimes.Length; i < len; i ++)
        {
            TextAndTime evnt = textsAndTimes[i];
            // Each delay counts from the previous entry; a zero or negative time shows the text in
            // the same frame.
            if(evnt.time>0)
            {
                yield return new WaitForSeconds(evnt.time);
            }
            PlayText(evnt.TranslatedText, i);
        }
        coroutine = null;
        if(OnFinish!=null)
        {
            OnFinish();
        }
    }

    public void Stop()
    {
        if(coroutine!=null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }
    Transform IReusable.transform => transform;
}
