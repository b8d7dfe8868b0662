/*
 * Runs an image through a list of post-processing materials in order. The observable material list
 * calls PopulateRenderSource on each add or remove. That method rebuilds one screen-sized
 * intermediate texture per link between materials, plus an array for the source, the intermediates
 * and the destination. Blit updates each registered ShaderEvent, newest first, and then runs the
 * chain. Shader events add or remove their materials through AddShaderByGlobalEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class PostProcessingCustomStack : MonoBehaviour
{
	[SerializeField] private ObservableList<Material> _materials;

	private RenderTexture[] _renderStack;
	[SerializeField] public bool BlitOnRenderImage = true;

	private List<ShaderEvent> _shaders = new List<ShaderEvent>();

	public IxvoTec.IEventRegister<Material> OnAdd;
	public IxvoTec.IEventRegister<Material> OnRemove;

	private List<RenderTexture> _renderTextures = new List<RenderTexture>();

	public void Awake()
	{
		// Replaces the serialized list, so materials set on that field in the Inspector are not
		// kept.
		_materials = new ObservableList<Material>();
		OnAdd = _materials.OnAdd;
		OnRemove = _materials.OnRemove;

		OnAdd.Register(MaterialsListSizeChanged);
		OnRemove.Register(MaterialsListSizeChanged);

		PopulateRenderSource();
	}

	void PopulateRenderSource() 
	{
		foreach (RenderTexture oldTexture in _renderTextures)
		{
			oldTexture.Release();
			Destroy(oldTexture);
		}
		_renderTextures.Clear();

		// One texture between each pair of passes: three materials need two, and one or no
		// material needs none.
		for (int i = 0; i < _materials.Count - 1; i++)
		{
			// Sized from the screen at rebuild time, with point filtering so later passes sample
			// without interpolation.
			RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24)
			{
				filterMode = FilterMode.Point
			};
			_renderTextures.Add(renderTexture);
		}

		// Count + 1 slots: the source, the intermediates and the destination.
		_renderStack = new RenderTexture[_materials.Count + 1];
	}

	public void MaterialsListSizeChanged(Object mat)
	{
		PopulateRenderSource();
	}

	public void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (BlitOnRenderImage)
		{
			Blit(source, destination);
		}
		else 
		{
			Graphics.Blit(source, destination);
		}
	}

	public void Blit(RenderTexture source, RenderTexture destination)
	{
		// Walking backwards keeps the loop valid if an update removes its own entry from _shaders.
		for (int i = _shaders.Count - 1; i >= 0; i--)
		{
			_shaders[i].UpdateParameters();
		}

		// With fewer than two materials there are no intermediates, so a single direct blit is
		// used.
		if (_materials.Count < 2)
		{
			if (_materials.Count == 1)
				Graphics.Blit(source, destination, _materials[0]);
			else
				Graphics.Blit(source, destination);
			return;
		}

		_renderStack[0] = source;

		for (int i = 0; i < _renderTextures.Count; i++)
		{
			_renderStack[i + 1] = _renderTextures[i];
		}

		_renderStack[_renderStack.Length - 1] = destination;

		// Pass i reads slot i and writes slot i + 1 with material i; with two materials: source to
		// texture 0 with material 0, then texture 0 to the destination with material 1.
		for (int i = 0; i < _renderStack.Length - 1; i++)
		{
			Graphics.Blit(_renderStack[i], _renderStack[i + 1], _materials[i]);
		}
	}

	public void AddShaderByGlobalEvent(GlobalEventInfo info)
	{
		ShaderEvent shaderEvent;

		if (info.TryGetCallerValue(out shaderEvent))
		{
			if (shaderEvent.IsAdding)
			{
                foreach (Material shaderMaterial in shaderEvent.ShaderMaterials)
				{
					_materials.Add(shaderMaterial);
				}
				// The materials are already in the list when SetStaticParameters reads or sets
				// them.
				_shaders.Add(shaderEvent);
				shaderEvent.SetStaticParameters();
			}
			else 
			{
                foreach (Material shaderMaterial in shaderEvent.ShaderMaterials)
                {
                    _materials.Remove(shaderMaterial);
                }
                _shaders.Remove(shaderEvent);
			}
		}
	}

	public void Add(Material material)
	{
		_materials.Add(material);
	}

	public void Remove(Material material)
	{
		_materials.Remove(material);
	}

	public void RemoveLast()
	{
		_materials.RemoveAt(_materials.Count - 1);
	}

	public int ShaderCount => _materials.Count;
}
