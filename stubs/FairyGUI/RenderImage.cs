// Stands in for the 3D preview that shows a model inside a GGraph: LoadModel instantiates a prefab
// under modelRoot. Nothing is rendered, so the model neither shows nor turns.
using UnityEngine;

namespace FairyGUI
{
    public class RenderImage
    {
        public Transform modelRoot;
        public Transform _model;
        public Image _image;

        public RenderImage(GGraph holder)
        {
            modelRoot = new GameObject("RenderImage").transform;
            _image = new Image(() => holder.displayObject.gameObject);
        }

        public void LoadModel(string model)
        {
            UnloadModel();
            _model = Object.Instantiate(Resources.Load<GameObject>(model)).transform;
            GObject.Attach(_model, modelRoot);
        }

        public void UnloadModel()
        {
            if (_model != null) Object.Destroy(_model.gameObject);
            _model = null;
        }

        public void StartRotate(float delta) { }
    }
}
