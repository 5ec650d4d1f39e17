/*
 * Drives shader parameters of a renderer's materials every frame. Start records the original
 * _Bright, _Saturation and color, SetEffect switches to a named EffectSetting from MiscSetting,
 * and Disable returns to the recorded values. LateUpdate writes whichever setting is active to
 * each material that has a _Saturation property, scaling brightness by DarkValue and using
 * AlphaValue as alpha.
 */
using UnityEngine;
using System.Collections;

public class EffectControl : MonoBehaviour
{    
    Renderer _renderer;
    bool _enable = false;
    public EffectSetting _shaderSetting;
    EffectSetting _oldShaderSetting = new EffectSetting();
    public float AlphaValue = 1;
    public float DarkValue = 1;

    // Use this for initialization
    void Start()
    {
        _renderer = GetComponent<Renderer>();

        if(_renderer == null)
        {
            return;
        }

        // Only materials with _Saturation are read. With several such materials the last one's
        // values are kept, and with none, or with no renderer, the EffectSetting defaults (1, 1,
        // white) remain.
        for (int i = 0; i < _renderer.materials.Length; ++i)
        {
            Material mat = _renderer.materials[i];
            if (mat.HasProperty("_Saturation"))
            {
                _oldShaderSetting.Bright = mat.GetFloat("_Bright");
                _oldShaderSetting.Saturation = mat.GetFloat("_Saturation");
                _oldShaderSetting.Color = mat.color;
            }
        }
    }

    IEnumerator Test()
    {

        while (true)
        {
            yield return new WaitForSeconds(4f);
            Disable();
            yield return new WaitForSeconds(4f);
            AlphaValue = 0.5f;
            yield return new WaitForSeconds(1f);
            AlphaValue = 0.3f;
            yield return new WaitForSeconds(1f);
            AlphaValue = 0.1f;
            yield return new WaitForSeconds(1f);
            AlphaValue = 1f;
        }
    }

    private void OnDestroy()
    {
        if (_renderer == null)
            return;

        // Renderer.materials hands out per-renderer material instances, so the affected ones are
        // destroyed along with this component.
        for (int i = 0; i < _renderer.materials.Length; ++i)
        {
            if (_renderer.materials[i].HasProperty("_Saturation"))
                GameObject.Destroy(_renderer.materials[i]);
        }
    }


    // Update is called once per frame
    void LateUpdate()
    {
        // If SetEffect stored null, the recorded values are applied, just as when disabled.
        if (_enable && _shaderSetting != null)
        {
            SetSetting(_shaderSetting);
        }
        else
        {
            SetSetting(_oldShaderSetting);
        }
    }

    private void SetSetting(EffectSetting inSetting)
    {
        if (_renderer == null)
            return;

        for (int i = 0; i < _renderer.materials.Length; ++i)
        {
            if (_renderer.materials[i].HasProperty("_Saturation"))
            {
                // Example: Bright 1.2 and DarkValue 0.5 give _Bright 0.6. The setting's own alpha
                // is always replaced, so white with AlphaValue 0.3 becomes (1, 1, 1, 0.3).
                _renderer.materials[i].SetFloat("_Bright", inSetting.Bright * DarkValue);
                _renderer.materials[i].SetFloat("_Saturation", inSetting.Saturation);
                Color gg = inSetting.Color;
                gg.a = AlphaValue;
                _renderer.materials[i].color = gg;
            }
        }
    }

    public void Disable()
    {
        _enable = false;        
    }

    public void SetEffect(string inType)
    {
        _enable = true;
        _shaderSetting = MiscSetting.Instance.GetShaderSetting(inType);
    }
}

[System.Serializable]
public class EffectSetting
{
    public float Bright = 1f;
    public float Saturation = 1f;
    public Color Color = Color.white;
    public string EffectType = "Freeze";
    public override string ToString()
    {
        return EffectType+ " Bright:" + Bright + " Saturation:" + Saturation + " Color:" + Color;
    }
}
