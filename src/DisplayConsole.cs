/*
 * MonoBehaviour that draws a box and its current text at the top right of the screen with the
 * immediate-mode GUI while show is true. It removes itself outside debug builds.
 */
using System;
using UnityEngine;


/// <summary>
/// UnityEditor　以外でもログを表示させるためのコンポーネント。
/// </summary>
public class DisplayConsole : MonoBehaviour
{
    public bool show;
    public float width = 396;
    public float height = 632;

    Rect board = new Rect( 0, 0, 1, 1 );
    Rect textArea = new Rect( 0, 0, 1 , 1 );
    string text__ = string.Empty;
    public string text
    {
        private get { return this.text__; }
        set { if( !this.text__.Equals( value ) ) { this.text__ = value; } }
    }

    void Start()
    {
        if(!Debug.isDebugBuild)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }
        this.ResetRect();
    }

    void OnGUI()
    {
        if( this.show == false )
        {
            return;
        }

        GUI.Box( this.board, string.Empty );
        GUI.Label( this.textArea, this.text );
    }

    public void ResetRect()
    {
        // The board sits 4 pixels from the top and right edges; Screen.width 1080 with width 520
        // gives x 556. It only moves when this method is called again after the screen size
        // changes.
        this.board = new Rect( Screen.width - this.width - 4, 4, this.width, this.height );
        this.textArea = new Rect( this.board.x + 4, this.board.y + 4, this.width - 4, this.height - 4 );
    }
}
