/*
 * Animates one puff of poison haze. It chooses a random sprite and a tilt of up to ±30°. It grows
 * from zero to its starting scale over ExpandTime, then drifts in a random direction at FloatSpeed
 * while slowly spinning. After Duration seconds it fades out over about one second and is
 * destroyed. The fade coroutine only changes _currentColor, and Animation applies that color each
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
	public class PoisonBombHaze : MonoBehaviour 
	{
	    public Sprite[] HazeSprites;

	    private SpriteRenderer _sprite;

	    private Color _currentColor;

	    public float ExpandTime = 2;
	    public float Duration = 6f;
	    public float FloatSpeed = 0.2f;

	    void Start () 
	    {
	        _sprite = GetComponent<SpriteRenderer>();
	        _currentColor = _sprite.color;
	        StartCoroutine(Animation());
	        StartCoroutine(RemovalAnimation());
	        transform.rotation = Quaternion.Euler(0, 0, Random.Range(-30f, 30f));
	        _sprite.sprite = HazeSprites[Random.Range(0, HazeSprites.Length)];
	    }

	    private IEnumerator Animation()
	    {
	        Vector3 floatDir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
	        // The direction is normalized so that drift speed equals FloatSpeed whatever random
	        // values were drawn.
	        floatDir.Normalize();
	        floatDir *= FloatSpeed;
	        // The spin rate is in degrees per second, between −3 and 3.
	        var rotation = Random.Range(-3f, 3f);

	        float expand = 0f;
	        var baseScale = transform.localScale.x;
	        while (expand < ExpandTime)
	        {
	            expand += Time.deltaTime;
	            var scale = baseScale * (expand / ExpandTime);
	            transform.localScale = new Vector3(scale, scale, scale);
	            yield return null;
	        }
            
	        while (true)
	        {
	            // The fade color is applied only in this loop. If Duration is shorter than
	            // ExpandTime, the fade doesn't show until growth ends.
	            _sprite.color = _currentColor;
	            _sprite.transform.rotation *= Quaternion.Euler(0, 0, rotation * Time.deltaTime);
	            _sprite.transform.position += floatDir *Time.deltaTime;
	            yield return null;
	        }
            
	    }

	    
	    private IEnumerator RemovalAnimation()
	    {
	        yield return new WaitForSeconds(Duration);

	        // Alpha starts at 1, not at the sprite's own alpha, and drops by 1 per second.
	        float alpha = 1f;
	        while (alpha > 0f)
	        {
	            alpha -= Time.deltaTime;
	            var col = _currentColor;
	            col.a = alpha;
	            _currentColor = col;
	            yield return null;
	        }
	        Destroy(gameObject);
	    }	    
	}
}
