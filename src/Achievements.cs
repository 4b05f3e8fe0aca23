/*
 * Shows queued achievement pop-ups and tracks which of 13 achievements are unlocked. Init must run
 * first. Its first call makes this the shared instance and builds the table and the message ring
 * buffer. Every call on that instance copies the unlock flags from Logic. Unlock marks an entry
 * and queues its text through QueueMessage. Update takes one queued message at a time, fills the
 * title and description Text fields, triggers the animators, and then waits ANIMATION_TIME before
 * showing the next one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Achievements : MonoBehaviour
{
    /// <summary>
    /// One entry of the table; unlocked starts false and is set either by Init from Logic or by
    /// Unlock.
    /// </summary>
    public class Achievement{
        public string title;
        public string description;
        public bool unlocked;

        public Achievement(string t, string desc){
            title=t;
            description=desc;
        }
    }

    public static Achievements instance;

    public Animator achievementAnim;
    public Animator achievementDescAnim;
    public Text title;
    public Text description;
    public Text description1;
    public Text description2;

    private Achievement[] achievements;

    private string[] titles;
    private string[] descriptions;

    private int currentIt;
    private int maxIt;

    private const int TITLES_SIZE=4;

    private const string empty = "";

    private Logic l;

    public void Init(Logic lo){
        if(instance==null){
            instance=this;
            l=lo;

            // Slots 0 to 11 form three groups of four, each opened by an entry whose index is a
            // multiple of 4, and slot 12 follows Logic.gameWon.
            achievements = new Achievement[13];
            achievements[0]= new Achievement("Dummy",empty);
            achievements[1]= new Achievement("The town","- Will there be traffic lights?\n- If so?");
            achievements[2]= new Achievement("Sea side","- I think I saw a dolphin!\n- It's no dolphin, it's rocks.");
            achievements[3]= new Achievement("City life","- I wanna dance with you...\n- ALL NIGHT!");

            achievements[4]= new Achievement("Steam Locomotive Unlocked!","- This girl never stops!\n- Never stops smoking.");
            achievements[5]= new Achievement("Mossy Village","- Have we been here?\n- I don't think so");
            achievements[6]= new Achievement("Mines by the coast","- We should stop to get some coal.\n- ... Indeed.");
            achievements[7]= new Achievement("Nightlife","- Livin' in the city..\n- You know you have to survive");

            achievements[8]= new Achievement("High-Speed Drifter Unlocked!","- No need no coal!\n- No need no brakes!");
            achievements[9]= new Achievement("Green village","- Have we been here?\n- I'm not sure, we are going too fast.");
            achievements[10]= new Achievement("East coast","- How does this train work?\n- Can't tell.. but faster every second.");
            achievements[11]= new Achievement("City D","- Déjà vu..\n- I have drifted in this place before.");

            achievements[12]= new Achievement("YOU WIN!","- Yay! We won!\n- We win most of the time");

            maxIt=0;
            currentIt=0;
            titles=new string[TITLES_SIZE];
            descriptions=new string[TITLES_SIZE];
        }
        else if(instance!=this){
            // Only this component is removed on a second instance, and returning skips the flag
            // copy below.
            Destroy(this);
            return;
        }
        int j;
        // Copies Logic's 3x4 table, so l.unlocked[j,i] maps to index i+j*4, e.g. [2,1] gives 9.
        // Runs on every Init call of the instance.
        for(j=0;j<3;j++){
            for(int i=0;i<4;i++){
                achievements[i+j*4].unlocked=l.unlocked[j,i];
            }
        }
        achievements[12].unlocked=l.gameWon;
    }

    /// <summary>
    /// Returns true only on the first unlock, which queues the title and description. A repeat on
    /// any index except 0, 4 and 8 queues the description alone with an empty title, so Update
    /// plays only the description animation. For example, Unlock(5) called twice queues "Mossy
    /// Village" with its lines, then just the two lines.
    /// </summary>
    public bool Unlock(int i){
        if(!achievements[i].unlocked){
            QueueMessage(achievements[i].title,achievements[i].description);
            achievements[i].unlocked=true;
            return true;
        }
        else if(i%4!=0 || i==12){
            QueueMessage(empty,achievements[i].description);
        }
        return false;
    }

    /// <summary>
    /// Ring buffer of size 4: maxIt is the write index, currentIt the read index, and equal indices
    /// mean nothing is pending, so at most 3 wait and a message queued when full is dropped.
    /// </summary>
    public void QueueMessage(string title, string description){
        if((maxIt+1)%TITLES_SIZE==currentIt) return;
        titles[maxIt]=title;
        descriptions[maxIt]=description;
        maxIt=(maxIt+1)%TITLES_SIZE;
    }

    private const float ANIMATION_TIME=5f;

    private float time;

    private string[] splitDesc;

    void Update(){
        if(time>0){
            time-=Time.deltaTime;
        }
        else if(maxIt!=currentIt){
            title.text=titles[currentIt];
            // A description with a newline goes into description1 and description2 and clears
            // description; one without a newline goes whole into description. Only the first two
            // pieces are shown.
            splitDesc=descriptions[currentIt].Split('\n');
            if(splitDesc.Length>1){
                description1.text=splitDesc[0];
                description2.text=splitDesc[1];
                description.text=empty;
            }
            else{
                description.text = descriptions[currentIt];
            }
            
            // The read index advances before the timer starts, which frees the slot so
            // QueueMessage can reuse it during the 5 seconds.
            currentIt=(currentIt+1)%TITLES_SIZE;
            time=ANIMATION_TIME;
            // Empty titles, as queued for repeat unlocks, skip the title animation.
            if(title.text.Length>0) 
                achievementAnim.SetTrigger("show");

            if(splitDesc.Length>1)
                achievementDescAnim.SetTrigger("show");
        }
    }
}
