/*
 * Fills a help row from three strings, hiding the key group or mouse sprite when its string is
 * null or empty and shifting the description text to suit.
 */
using UnityEngine;

public class UIHelpInfoKeyboard : MonoBehaviour {

	public UILabel			keyModifier;
	public UISprite			keyModifierBack;
	
	public UISprite			mouse;
	public UILabel			use;
	
	
	public void SetInfo( string left, string mouseSprite, string right )
	{
		if( string.IsNullOrEmpty( left ) )
		{
			keyModifier.cachedTransform.parent.gameObject.SetActive( false );
		}
		else
		{
			keyModifier.cachedTransform.parent.gameObject.SetActive( true );
			if( string.IsNullOrEmpty( mouseSprite ) )
			{
				keyModifier.text = string.Format( "{0}", left );
				keyModifierBack.width = keyModifier.width + 10 ;
			}
			else
			{
				// With a sprite following, the key text gains a trailing plus, and the back sprite
				// is sized 10 wider than the resulting label.
				keyModifier.text = string.Format( "{0} +", left );
				keyModifierBack.width = keyModifier.width + 10 ;
			}
		}
		
		
		if( string.IsNullOrEmpty( mouseSprite ) )
		{
			mouse.cachedGameObject.SetActive( false );
			use.cachedTransform.localPosition = new Vector3( 0, -3, 0 );
		}
		else
		{
			mouse.cachedGameObject.SetActive( true );
			mouse.spriteName = mouseSprite;
			
			// The description moves right by 26 to clear the visible sprite.
			use.cachedTransform.localPosition = new Vector3( 26, -3, 0 );	
			
			// Arrow sprites get their own sizes, and any other sprite is 50 by 40.
			if( mouseSprite == "arrows_LR" )
			{
				mouse.width = 50;
				mouse.height = 60;
				mouse.MarkAsChanged();
			}
			else if( mouseSprite == "arrows_UD" )
			{
				mouse.width = 60;
				mouse.height = 50;
				mouse.MarkAsChanged();
			}
			else
			{
				mouse.width = 50;
				mouse.height = 40;
				mouse.MarkAsChanged();
			}
		}
		
		
		use.text = right;
	}
}
