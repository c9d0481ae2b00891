// Stand-in for the engine's scripting API: materials, shaders and textures.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		[NonSerialized] internal Renderer owner;

		[field: SerializeField] public Shader shader { get; set; }
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public Texture mainTexture { get; set; }

		/// <summary>
		/// A material with a shader made from shader source text, named as the source names it.
		/// </summary>
		public Material(string contents)
		{
			string name = "";
			int start = contents == null ? -1 : contents.IndexOf('"');
			if(start >= 0)
			{
				int end = contents.IndexOf('"', start + 1);
				if(end > start)
				{
					name = contents.Substring(start + 1, end - start - 1);
				}
			}
			shader = new Shader();
			shader.name = name;
			this.name = name;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
		}

		private Material()
		{
		}
	}

	public sealed class Shader : Object
	{
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public class Texture : Object
	{
		[field: SerializeField] public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

		public virtual int width
		{
			get { return 0; }
		}

		public virtual int height
		{
			get { return 0; }
		}
	}

	public class Texture2D : Texture
	{
		[SerializeField] private int _width;
		[SerializeField] private int _height;
		[SerializeField] private Color[] _pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			_width = width;
			_height = height;
			_pixels = new Color[Math.Max(0, width * height)];
		}

		private Texture2D()
		{
		}

		public override int width
		{
			get { return _width; }
		}

		public override int height
		{
			get { return _height; }
		}

		/// <summary>
		/// Coordinates outside the texture are dropped here, but Unity clamps or repeats them
		/// according to the wrap mode.
		/// </summary>
		public void SetPixel(int x, int y, Color color)
		{
			if(x >= 0 && y >= 0 && x < _width && y < _height)
			{
				_pixels[y * _width + x] = color;
			}
		}

		/// <summary>
		/// This is empty here, but Unity's Apply uploads the pixels set so far to the GPU.
		/// </summary>
		public void Apply()
		{
		}
	}
}
