// Stand-in for Vectrosity (VectorLine, LineType, VectorObject3D): a renderer is not rebuilt; a line records its points, width, colour and material.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous,
        Discrete
    }

    public class VectorLine
    {
        public string name;
        public List<Vector3> points3;
        public float lineWidth;
        public LineType lineType = LineType.Discrete;
        public Color32 color = new Color32(255, 255, 255, 255);
        public Material material;
        public Texture2D texture;
        public float textureScale;
        private bool _active = true;
        private GameObject _gameObject;

        public VectorLine(string name, List<Vector3> points, float width)
        {
            this.name = name;
            points3 = points;
            lineWidth = width;
        }

        // The object the line draws into: a RectTransform with a MeshRenderer and a VectorObject3D.
        public RectTransform rectTransform => (RectTransform) GameObject.transform;

        public bool active
        {
            get => _active;
            set
            {
                _active = value;
                if (_gameObject != null)
                    _gameObject.GetComponent<Renderer>().enabled = value;
            }
        }

        private GameObject GameObject
        {
            get
            {
                if (_gameObject == null)
                {
                    _gameObject = new GameObject(name, typeof(RectTransform));
                    _gameObject.AddComponent<MeshRenderer>().enabled = _active;
                    _gameObject.AddComponent<VectorObject3D>();
                }
                return _gameObject;
            }
        }

        public void Draw3D()
        {
            // Copies only the points and the material into the VectorObject3D; Vectrosity builds
            // the line's mesh, which this stub never does.
            GameObject.GetComponent<VectorObject3D>().SetVectorLine(this);
        }
    }

    public class VectorObject3D : MonoBehaviour
    {
        public List<Vector3> Points { get; private set; } = new List<Vector3>();

        public void SetVectorLine(VectorLine line)
        {
            Points = new List<Vector3>(line.points3);
            GetComponent<Renderer>().material = line.material;
        }
    }
}
