// Stand-in for the Vectrosity line-drawing library: a VectorLine keeps its points and colour,
// MakeCircle fills them, Draw3DAuto and StopDrawing3DAuto switch its drawing on and off. Nothing
// is drawn. Not Vectrosity.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public class VectorLine
	{
		public string name;
		public Vector3[] points3;
		public Color color = Color.white;
		public Material material;
		public float lineWidth;
		public LineType lineType;
		public bool isAutoDrawing { get; private set; }

		public VectorLine(string name, Vector3[] points, Material material, float width)
			: this(name, points, Color.white, material, width, LineType.Discrete) { }

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
		{
			this.name = name;
			points3 = points;
			this.color = color;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
		}

		/// <summary>Fills the points with a closed circle around the origin, square to the up vector.</summary>
		public void MakeCircle(Vector3 origin, Vector3 upVector, float radius)
		{
			Quaternion q = Quaternion.FromToRotation(Vector3.up, upVector);
			int segments = points3.Length - 1;
			for (int i = 0; i < points3.Length; i++)
			{
				float a = Mathf.PI * 2f * i / segments;
				points3[i] = origin + q * new Vector3(Mathf.Cos(a) * radius, 0f, Mathf.Sin(a) * radius);
			}
		}

		public void Draw3DAuto() { isAutoDrawing = true; }

		public void StopDrawing3DAuto() { isAutoDrawing = false; }
	}
}
