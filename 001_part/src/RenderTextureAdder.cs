/*
 * Points this object's camera at a DynamicRenderTexture and retargets it whenever the texture's
 * reactive value changes while the component is enabled. The subscription is made in OnEnable and
 * cleared in OnDisable. Without a texture or a camera, no subscription is made.
 */
using UnityEngine;
using UniRx;

public class RenderTextureAdder : MonoBehaviour
{
	public DynamicRenderTexture RenderTexture;

	private Camera _camera;

	CompositeDisposable _disposable = new CompositeDisposable();

	private void Awake()
	{
		if (_camera != null)
			return;

		_camera = GetComponent<Camera>();
	}

	private void OnEnable()
	{
		if (RenderTexture == null || _camera == null)
			return;

		_disposable.Add(RenderTexture.GetReactiveRT().Subscribe(UpdateTexture));
	}

	private void OnDisable()
	{
		// Clear disposes the subscription but keeps the container usable for the next OnEnable.
		_disposable.Clear();
	}

	private void UpdateTexture(RenderTexture texture)
	{
		_camera.targetTexture = texture;
	}
}
