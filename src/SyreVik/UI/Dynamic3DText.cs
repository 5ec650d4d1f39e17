/*
 * Wraps a TextMesh so its text can be set from code. Start copies TextColor into the renderer's
 * material and switches that material's shader. Color changes made after Start are therefore not
 * applied.
 */
using UnityEngine;

namespace SyreVik.UI
{
    public class Dynamic3DText : MonoBehaviour
    {
        public string SortingLayer = "Default";
        public int SortingOrder = 0;
    
        public Color TextColor = Color.white;
	
        private TextMesh mTextMesh = null;

        public string Text
        {
            get { return mTextMesh.text; }
            set
            {
                // The setter fetches the TextMesh itself when Awake has not run yet, for example
                // on an inactive object. The getter does not do this.
                if (!mTextMesh)
                    mTextMesh = GetComponent<TextMesh>();
                mTextMesh.text = value;
            }
        }

        public TextMesh TextMesh
        {
            get { return mTextMesh; }
        }
    
        protected void Awake()
        {
            mTextMesh = GetComponent<TextMesh>();
        }

        void Start()
        {
            mTextMesh = GetComponent<TextMesh>();
        
            if (mTextMesh != null)
            {
                // Reading Renderer.material gives this renderer its own material instance, so
                // tinting one text does not recolor others that share the asset.
                mTextMesh.gameObject.GetComponent<Renderer>().material.color = TextColor;
            }

            Material mat = mTextMesh.gameObject.GetComponent<Renderer>().material;
            // Shader.Find locates the shader by name at runtime.
            mat.shader = Shader.Find("2D Toolkit/GUITextShader");
            mTextMesh.gameObject.GetComponent<Renderer>().material = mat;
        }

        void Update()
        {
        }
    }
}
