using UnityEngine;



public class FollowChessPiece : MonoBehaviour
{
    private bool activated;

    private SpriteRenderer renderer;

    private float currentAlpha;
    
    // Start is called before the first frame update
    void Start()
    {
        renderer=GetComponent<SpriteRenderer>();
    }

    public void Activate()
    {
        activated=true;
    }

    public void Deactivate()
    {
        activated=false;
    }

    // Update is called once per frame
    void Update()
    {
        if(activated)
        {
            currentAlpha+=(1-currentAlpha)*Time.deltaTime*8;
        }
        else
        {
            currentAlpha+=(0-currentAlpha)*Time.deltaTime*8;
        }

        renderer.color=new Color(0,0,0,currentAlpha);
    }
}
