/*
 * Composites the game, background and UI render textures and sends the result to the screen after
 * the camera renders. OnPostRender waits for the end of the frame and then calls
 * CreateWholeGameRender. That method blits the game texture through BlitMaterial into the
 * background texture, runs the WholeGamePps stack from there into the whole-game texture, and
 * copies the result into a held texture that CurrentGameMaterial displays. RenderWholeGameWithUI
 * then adds the UI into the whole-game texture and blits it to the screen.
 */
using UnityEngine;
using UniRx;

public class CameraBliter : MonoBehaviour
{
	public DynamicRenderTexture BgRenderTexture;
	public DynamicRenderTexture GameRenderTexture;
	public DynamicRenderTexture UiRenderTexture;

	public PostProcessingCustomStack WholeGamePps;

	public DynamicRenderTexture WholeGameRenderTexture;
	/// <summary>
	/// Holds the post-processed image before the UI is added, because the UI blit later writes into
	/// the whole-game texture itself.
	/// </summary>
	private RenderTexture _holdingRenderTexture;

	public Material BlitMaterial;

	public Material CurrentGameMaterial;

	CompositeDisposable _disposable = new CompositeDisposable();

	void Awake()
	{
		if (BlitMaterial != null)
		{
			BlitMaterial.hideFlags = HideFlags.DontSave;
		}

		CurrentGameMaterial.hideFlags = HideFlags.DontSave;
		// Uses the settings of the current whole-game texture, so the copy in
		// CreateWholeGameRender matches its size and format.
		_holdingRenderTexture = new RenderTexture(WholeGameRenderTexture.GetReactiveRT().Value);

		// Each new texture value releases the old copy and builds a new one from the current
		// value, keeping the two in step.
		_disposable.Add(WholeGameRenderTexture.GetReactiveRT().Subscribe(texture  =>
			{
				if (_holdingRenderTexture != null)
				{
					_holdingRenderTexture.Release();
				}

				_holdingRenderTexture = new RenderTexture(WholeGameRenderTexture.GetReactiveRT().Value);
			}
		));
	}

	void OnDestroy()
    {
        _disposable.Dispose();

        if (BlitMaterial != null) 
		{
			BlitMaterial.hideFlags = HideFlags.None;
		}

		CurrentGameMaterial.hideFlags = HideFlags.None;
	}

	System.Collections.IEnumerator OnPostRender()
	{
		// Waiting to the end of the frame lets the cameras finish writing their textures before
		// compositing reads them.
		yield return new WaitForEndOfFrame();
		CreateWholeGameRender();
		RenderWholeGameWithUI();
	}

	public void CreateWholeGameRender()
	{
		// The background texture becomes the input of the post-processing stack on the next line.
		Graphics.Blit(GameRenderTexture.GetReactiveRT().Value, BgRenderTexture.GetReactiveRT().Value, BlitMaterial);
		WholeGamePps.Blit(BgRenderTexture.GetReactiveRT().Value, WholeGameRenderTexture.GetReactiveRT().Value);
		Graphics.Blit(WholeGameRenderTexture.GetReactiveRT().Value, _holdingRenderTexture);
		CurrentGameMaterial.mainTexture = _holdingRenderTexture;
	}

	void RenderWholeGameWithUI()
	{
		// Same material layers the UI texture into the whole-game texture; in the next call a null
		// destination means the screen.
		Graphics.Blit(UiRenderTexture.GetReactiveRT().Value, WholeGameRenderTexture.GetReactiveRT().Value, BlitMaterial);
        Graphics.Blit(WholeGameRenderTexture.GetReactiveRT().Value, null as RenderTexture);
    }
}
