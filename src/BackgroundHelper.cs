/*
 * Builds a static background at start by turning five color patterns from a PersistentBackground
 * into sprite pieces under this transform. The red channel of each pattern cell selects an array
 * of sprites from the pool returned by InitSprites. Every non-null entry k becomes a clone of
 * backgroundBlocks[k] at the cell's grid position, so several layers can stack on one cell.
 * Patterns 1 to 3 fill 9 by 16 blocks side by side, pattern 4 fills a 9 by 8 block, and pattern 5
 * fills two more 9 by 8 blocks.
 */
using UnityEngine;

public class BackgroundHelper : MonoBehaviour {

    public PersistentBackground bg;
    // Use this for initialization
    void Start () {
        var spritePool = bg.InitSprites();
        Color32[] pattern = bg.GetPattern(0);
        int i,j;
        Sprite[] sp;

        pattern = bg.GetPattern(1);

        for (i=0;i<9;i++){
            for(j=0;j<16;j++){
                // Patterns are read as rows 9 cells wide, so cell (i, j) is entry i+j*9; for
                // example, (2, 3) is entry 29. The red value must be a valid index into the pool.
                sp = spritePool[pattern[i+j*9].r];
                for(int k=0;k<sp.Length;k++){
                    if(sp[k]!=null){
                        GameObject piece = Instantiate(bg.backgroundBlocks[k]);
                        piece.transform.parent=transform;
                        // Rows 0 to 15 land at local y -17 to -2. Here x runs 0 to 8, and the next
                        // two patterns use 9 to 17 and 18 to 26.
                        piece.transform.localPosition=new Vector3(i,j-17);
                        piece.GetComponent<SpriteRenderer>().sprite=sp[k];
                    }
                }
            }
        }

        pattern = bg.GetPattern(2);
        for(i=0;i<9;i++){
            for(j=0;j<16;j++){
                sp = spritePool[pattern[i+j*9].r];
                for(int k=0;k<sp.Length;k++){
                    if(sp[k]!=null){
                        GameObject piece = Instantiate(bg.backgroundBlocks[k]);
                        piece.transform.parent=transform;
                        piece.transform.localPosition=new Vector3(i+9,j-17);
                        piece.GetComponent<SpriteRenderer>().sprite=sp[k];
                    }
                }
            }
        }

        pattern = bg.GetPattern(3);
        for(i=0;i<9;i++){
            for(j=0;j<16;j++){
                sp = spritePool[pattern[i+j*9].r];
                for(int k=0;k<sp.Length;k++){
                    if(sp[k]!=null){
                        GameObject piece = Instantiate(bg.backgroundBlocks[k]);
                        piece.transform.parent=transform;
                        piece.transform.localPosition=new Vector3(i+18,j-17);
                        piece.GetComponent<SpriteRenderer>().sprite=sp[k];
                    }
                }
            }
        }

        pattern = bg.GetPattern(4);
        for(i=0;i<9;i++){
            for(j=0;j<8;j++){
                sp = spritePool[pattern[i+j*9].r];
                for(int k=0;k<sp.Length;k++){
                    if(sp[k]!=null){
                        GameObject piece = Instantiate(bg.backgroundBlocks[k]);
                        piece.transform.parent=transform;
                        // This 8-row block starts at y -9, so its rows reach the same top, y -2,
                        // as the 16-row blocks.
                        piece.transform.localPosition=new Vector3(i+27,j-9);
                        piece.GetComponent<SpriteRenderer>().sprite=sp[k];
                    }
                }
            }
        }

        pattern = bg.GetPattern(5);
        for(i=0;i<9;i++){
            for(j=0;j<8;j++){
                sp = spritePool[pattern[i+j*9].r];
                for(int k=0;k<sp.Length;k++){
                    if(sp[k]!=null){
                        GameObject piece = Instantiate(bg.backgroundBlocks[k]);
                        piece.transform.parent=transform;
                        // Pattern 5 is placed at x 36 and again at x 45, both as 8 rows from y -17
                        // up to -10.
                        piece.transform.localPosition=new Vector3(i+36,j-17);
                        piece.GetComponent<SpriteRenderer>().sprite=sp[k];
                    }
                }
            }
        }

        pattern = bg.GetPattern(5);
        for(i=0;i<9;i++){
            for(j=0;j<8;j++){
                sp = spritePool[pattern[i+j*9].r];
                for(int k=0;k<sp.Length;k++){
                    if(sp[k]!=null){
                        GameObject piece = Instantiate(bg.backgroundBlocks[k]);
                        piece.transform.parent=transform;
                        piece.transform.localPosition=new Vector3(i+45,j-17);
                        piece.GetComponent<SpriteRenderer>().sprite=sp[k];
                    }
                }
            }
        }

	}
}
