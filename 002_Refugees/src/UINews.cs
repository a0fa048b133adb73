using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Визуально создает эффект красивого появления/исчезновения окна
/// </summary>
public class UINews : MonoBehaviour {

    /// <summary>
    /// Типы анимаций
    /// </summary>
    public enum UINewsAnimationType {
        INTRO = 1,
        OUTRO = 2
    }

    // current instance
    private static UINews m_instance;

    // background rectangle
    private RectTransform m_rectTransform;

    /// <summary>
    /// Общее время появления
    /// </summary>
    public float m_introTime = 1.0f;

    /// <summary>
    /// Общее время исчезания
    /// </summary>
    public float m_outroTime = 0.6f;

    /// <summary>
    /// Количество оборотов за весь процесс
    /// </summary>
    public float m_turnsAmount = 2.0f;

    /// <summary>
    /// Начальная позиция при показе
    /// </summary>
    public Vector3 m_introStartPosition = Vector3.zero;

    /// <summary>
    /// Конечная позиция при показе
    /// </summary>
    public Vector3 m_introEndPosition = Vector3.zero;

    /// <summary>
    /// Начальная позиция при исчезании
    /// </summary>
    public Vector3 m_outroStartPosition = Vector3.zero;

    /// <summary>
    /// Конечная позиция при исчезании
    /// </summary>
    public Vector3 m_outroEndPosition = Vector3.zero;

    /// <summary>
    /// Группа канваса
    /// </summary>
    public CanvasGroup m_canvasGroup;

    /// <summary>
    /// Иконка для внутренней части окна
    /// </summary>
    public Image m_image;

    /// <summary>
    /// Текст для внутренней части окна (используется типовой класс UIText, без обертки UIActionWindow!)
    /// </summary>
    public UIText m_text;

    /// <summary>
    /// Спрайт, используемый при отсутствии иконки
    /// </summary>
    public Sprite m_defaultSprite;

    /// <summary>
    /// Кнопка закрытия окна
    /// </summary>
    public UIButton m_closeButton;

    /// <summary>
    /// Вызывается при завершении анимации
    /// </summary>
    public Action<UINewsAnimationType> m_onAnimationDone;

    // ==================================================================================================
    // PUBLIC
    // ==================================================================================================

    /// <summary>
    /// Получить инстанс
    /// </summary>
    public static UINews GetInstance() {
        return m_instance;
    }

    // ==================================================================================================
    // COMMON
    // ==================================================================================================

    private void Awake() {
        // Only the first instance registers, so GetInstance keeps returning it while later copies
        // exist.
        if (m_instance == null) {
            m_instance = this;
        }
        m_rectTransform = GetComponent<RectTransform>();
        // Close button runs the outro animation rather than deactivating the object.
        m_closeButton.onClick.AddListener(Hide);
    }

    // ==================================================================================================
    // ANIMATION
    // ==================================================================================================

    /// <summary>
    /// Анимация
    /// </summary>
    private IEnumerator _rotateAndScale(
        Vector3 startPos,
        Vector3 endPos,
        Vector3 startScale,
        Vector3 endScale,
        float startAngle,
        float endAngle,
        float startOpacity,
        float endOpacity,
        float time,
        UINewsAnimationType type) {
        // Interpolates position, scale, Z rotation and canvas alpha together over the given time,
        // one step per frame.
        Vector3 position = startPos;
        Vector3 scale = startScale;
        Vector3 euler = new Vector3(0, 0, startAngle);
        float timer = 0.0f;
        float opacity = startOpacity;
        // The last step overshoots: with time 1.0 and frames of 0.3 s, timer ends at 1.2 and t at
        // 1.2, so Lerp clamps every value to its end. A time of zero or less skips the loop and
        // only the callback runs.
        while (timer < time) {
            timer += Time.deltaTime;
            float t = timer / time;
            position = Vector3.Lerp(startPos, endPos, t);
            scale = Vector3.Lerp(startScale, endScale, t);
            euler.z = Mathf.Lerp(startAngle, endAngle, t);
            opacity = Mathf.Lerp(startOpacity, endOpacity, t);
            m_canvasGroup.alpha = opacity;
            m_rectTransform.anchoredPosition = position;
            m_rectTransform.localScale = scale;
            // Rotation is written as world Euler angles, so a parent rotation does not add to this
            // spin.
            m_rectTransform.eulerAngles = euler;
            yield return new WaitForEndOfFrame();
        }
        /// CALL callback if set
        if (m_onAnimationDone != null) {
            m_onAnimationDone(type);
        }
    }

    /// <summary>
    /// Показывает окно
    /// </summary>
    /// <param name="sprite">Иконка</param>
    /// <param name="text">Текст из библиотеки</param>
    public void Show(Sprite sprite, LText text) {
        // change image
        m_image.sprite = (sprite == null) ? m_defaultSprite : sprite;
        // change text
        m_text.localizationID = text;
        // animate
        StartCoroutine(_rotateAndScale(
            m_introStartPosition,
            m_introEndPosition,
            Vector3.zero,
            Vector3.one,
            0.0f,
            m_turnsAmount * 360.0f,
            0.0f,
            1.0f,
            m_introTime,
            UINewsAnimationType.INTRO));
    }

    /// <summary>
    /// Убирает окно
    /// </summary>
    public void Hide() {
        // animate hide effect
        StartCoroutine(_rotateAndScale(
            m_outroStartPosition,
            m_outroEndPosition,
            Vector3.one,
            Vector3.zero,
            0.0f,
            - (m_turnsAmount * 360.0f),
            1.0f,
            0.0f,
            m_outroTime,
            UINewsAnimationType.OUTRO));
    }

    // ==================================================================================================
    // OVERRIDE
    // ==================================================================================================

    /// <summary>
    /// Зануляем инстанс
    /// </summary>
    private void OnDestroy() {
        // Clears the static reference only if it still points here, so destroying a secondary copy
        // leaves the registered one intact.
        if (m_instance == this) {
            m_instance = null;
        }
    }
}
