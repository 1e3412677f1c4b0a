/*
 * Animates a floating HUD label that rises, punches in scale, fades and destroys itself. The
 * string overload shows plain text in the first threshold colour and only destroys itself. The
 * integer overload colours a score delta by threshold. Once its fade finishes, it emits
 * kUpdateScoreNow with that delta before destroying the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using VelvaLia;
namespace Echo
{
    public class HudFlyUpText : MonoBehaviour
    {
        public Text m_text;
        /// <summary>
        /// Kept so Cleanup can send it as the score update.
        /// </summary>
        private int m_deltaScore;

        public float m_flyupDuration = 1f;
        public Ease m_ease = Ease.Linear;

        //color score thresholds
        [Header( "Color thresholds" )]
        public int m_threshhold0 = 10;
        public Color m_threshhold0Color = Color.white;
        public int m_threshhold1 = 25;
        public Color m_threshhold1Color = Color.green;
        public int m_threshhold2 = 75;
        public Color m_threshhold2Color = Color.yellow;
        public int m_threshhold3 = 100;
        public Color m_threshhold3Color = Color.red;

        public void FlyUpText(string text)
        {
            transform.localScale = Vector3.one;
            // Zeroes the UI manager's offsets so its rect fills its anchors before the text
            // animates.
            RectTransform rt = UIManager.singleton.GetComponent<RectTransform>();
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;

            m_text.text = text;
            m_text.color = m_threshhold0Color;

            var pos = transform.localPosition;
            // The target is 100 units up, with a random sideways drift of up to 50 either way.
            pos.y += 100f;
            pos.x += Random.Range( -50f, 50f );

            var seqT = DOTween.Sequence();
            seqT.Insert( 0, transform.DOLocalMove( pos, .2f ) );
            seqT.Insert( 0, transform.DOPunchScale( new Vector3( 1f, 1f, 1f ), .4f, 1, 1f ) );
            // The 0.2 s move and 0.4 s punch start together; the fade starts at 0.3 s and lasts
            // 0.25 s, so the object is destroyed about 0.55 s in.
            seqT.Insert( 0.3f, m_text.DOFade( 0f, .25f ).OnComplete( () => { Destroy( gameObject ); } ) );
            seqT.Play();
        }
        public void FlyUpText( int _deltaScore )
        {
            m_deltaScore = _deltaScore;
            transform.localScale = Vector3.one;
            RectTransform rt = UIManager.singleton.GetComponent<RectTransform>();
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;

            m_text.text = _deltaScore.ToString();
            // With the defaults: below 10 is white, below 25 green, below 75 yellow, and 75 or
            // more uses the threshold3 colour, e.g. 80 shows red.
            if ( _deltaScore < m_threshhold0 )
            {
                m_text.color = m_threshhold0Color;
            }
            else if ( _deltaScore < m_threshhold1 )
            {
                m_text.color = m_threshhold1Color;
            }
            else if ( _deltaScore < m_threshhold2 )
            {
                m_text.color = m_threshhold2Color;
            }
            else
            {
                m_text.color = m_threshhold3Color;
            }

            var pos = transform.localPosition;
            pos.y += 100f;
            pos.x += Random.Range( -50f, 50f );

            var seqT = DOTween.Sequence();
            seqT.Insert( 0, transform.DOLocalMove( pos, .2f ) );
            seqT.Insert( 0, transform.DOPunchScale( new Vector3( 1f, 1f, 1f ), .4f, 1, 1f ) );
            // The score is applied, through Cleanup, only once the text has faded.
            seqT.Insert( 0.3f, m_text.DOFade( 0f, .25f ).OnComplete( () => { Cleanup(); } ) );
            seqT.Play();
        }
        private void Cleanup()
        {
            EchoSignalManager.Instance.EmitSignal<int>( "kUpdateScoreNow", m_deltaScore );
            Destroy( gameObject );
        }
    }
}
