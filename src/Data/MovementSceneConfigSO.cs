using ElleLia.Core.Animator.Data;
using ElleLia.Core.Audio.Data;
using ElleLia.Core.Data;
using UnityEngine;
namespace ElleLia.VF.Movement.Data
{
    /// <summary>
    /// Scriptable Object que se encarga de agrupar toda la información necesaria para trabajar en un par de escenas.
    /// </summary>
    [CreateAssetMenu(fileName = "Movement_Scene_Config", menuName = "Configs/Movement/Movement Scene Config")]
    public class MovementSceneConfigSO : ScriptableObject
    {
        /// <summary>
        /// These are stat identifiers in a 0x30000 range, and other code looks stats up by these
        /// exact values, so changing one breaks that lookup.
        /// </summary>
        public const uint MOVE_SPEED_STAT_ID = 0x30000;
        public const uint JUMP_HEIGHT_STAT_ID = 0x30001;
        public const uint STAMINA_POINTS_STAT_ID = 0x30002;
        public const uint MAX_STAMINA_STAT_ID = 0x30003;
        /// <summary>
        /// Health uses 0x3000B and max health uses 0x3000A, the reverse of the stamina pair's
        /// order.
        /// </summary>
        public const uint HEALTH_POINTS_STAT_ID = 0x3000B;
        public const uint MAX_HEALTH_STAT_ID = 0x3000A;
        public const uint JUMP_COST_STAT_ID = 0x30017;
        public const uint SPRINT_COST_STAT_ID = 0x30018;

        #region Serialized Fields
        [Header("Crouch Mode")]
        /// <summary>
        /// Velocidad con la que se interpola la curva de animación del modo Crouch
        /// </summary>
        [SerializeField, Range(0.1f, 1f)]
        private float _crouchSpeed = 0.6f;
        /// <summary>
        /// Altura que tendrá el Character Controller cuando este en modo Crouch
        /// </summary>
        [SerializeField, Range(0.1f, 2f)]
        private float _crouchingHeight = 0.85f;
        /// <summary>
        /// Centro que tendrá el Character Controller cuando este en modo Crouch
        /// </summary>
        [SerializeField]
        private Vector3 _crouchingCenter = new Vector3(0, 0.3f, 0);
        /// <summary>
        /// Tiempo que llevará llevar el Character Controller a su tamaño y centro máximo cuando cambie al modo Crouch
        /// </summary>
        [SerializeField, Range(0.1f, 1f)]
        private float _playerCrouchChangeTime = 0.25f;
        /// <summary>
        /// Intensidad del vignette que se aplica al entrar al modo Crouch.
        /// </summary>
        [SerializeField, Range(0.1f, 1)]
        private float _crouchVignetteIntensity = 0.25f;
        /// <summary>
        /// Headers below only group fields in the inspector; the Range attributes limit values set
        /// there, but values assigned from code are not clamped.
        /// </summary>
        [Header("Sprint Mode")]
        /// <summary>
        /// Valor que se interpola con el Time.deltaTime para simular una transicion
        /// suave entre los diferentes modos de velocidad.
        /// </summary>
        [SerializeField]
        private float _speedChangeRate = 10f;
        /// <summary>
        /// Intensidad del modificador de velocidad del modo Sprint.
        /// </summary>
        [SerializeField, Range(1, 3)]
        private float _sprintSpeedModifier = 1.8f;
        /// <summary>
        /// Intensidad del efecto de Chromatic Aberration que se aplica en cuando el jugador entra en sprint.
        /// </summary>
        [SerializeField, Range(0.0f, 1)]
        private float _sprintChromaticAberrationIntensity = 0.25f;
        /// <summary>
        /// Tiempo que lleva llegar a la intensidad máxima del efecto de Chromatic Aberration.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float _sprintEffectTime = 0.25f;
        /// <summary>
        /// El factor por el que se modifica la frecuencia del head bob durante el modo Sprint.
        /// </summary>
        [SerializeField, Range(0, 3)]
        private float _sprintHeadBobFrequencyModifier = 1.5f;
        /// <summary>
        /// El factor por el que se multiplica el EaseAmount del BobModifier durant el modo sprint.
        /// </summary>
        [SerializeField, Range(0, 3)]
        private float _sprintHeadBobAmplitudeModifier = 1.5f;
        [Header("Walk Mode")]
        /// <summary>
        /// Intensidad del modificador de velocidad del modo Walk.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float _walkSpeedModifier = 0.4f;
        [Header("Camera Controller Settings")]
        /// <summary>
        /// Cantidad por la que se ajusta la magnitud de la rotación para apuntar.
        /// </summary>
        [SerializeField, Min(0)]
        private float _rotationSensitivity = 3f;
        /// <summary>
        /// El factor de interpolación del SmoothDamp de la rotación de la cámara.
        /// </summary>
        [SerializeField, Min(0)]
        private float _cameraRotationSmoothness = 0.1f;
        /// <summary>
        /// Valor por el que se clampa la rotación en el eje X de la cámara.
        /// </summary>
        [SerializeField, Range(0, 90)]
        private int _cameraXClamp = 85;
        /// <summary>
        /// Max lean rotation on the z axis
        /// </summary>
        [SerializeField, Min(0)]
        private float _leanRange = 12f;
        /// <summary>
        /// Lean smoothing
        /// </summary>
        [SerializeField, Min(0)]
        private float _leanSmoothing = 1;
        /// <summary>
        /// The sway values are only passed through properties here; their meaning depends on the
        /// code that reads them.
        /// </summary>
        [Header("Sway")]
        [SerializeField, Min(0)]
        private float _swayBobInterpolation = 3f;
        [SerializeField, Min(0)]
        private float _swayBobRotationInterpolation = 4f;
        [SerializeField, Min(0)]
        private float _swayStep = 0.01f;
        [SerializeField, Min(0)]
        private float _swayRotationStep = 4f;
        [SerializeField, Min(0)]
        private float _swayMaxStepDistance = 0.06f;
        [SerializeField, Min(0)]
        private float _swayRotationMaxStep = 5f;
        [Header("Bob Settings")]
        /// <summary>
        /// La velocidad con la que se interpolan los valores del BobModifier.
        /// </summary>
        [SerializeField, Min(0)]
        private float _headBobSpeed = 1;
        /// <summary>
        /// Distància percorre el camera holder en hi ha hagut alguna interpolacio fins que
        /// el bob es considera estable.
        /// </summary>
        [SerializeField]
        private Vector3 _bobTravelLimit = Vector3.one * 0.025f;
        /// <summary>
        /// El límite al que aproxima el camera holder en l'interpolacio del current bob multiplier.
        /// </summary>
        [SerializeField]
        private Vector3 _bobLimit = Vector3.one * 0.01f;
        /// <summary>
        /// Factor de multiplicacion de la rotacio del camera holder.
        /// </summary>
        [SerializeField]
        private Vector3 _bobRotationMul = new Vector3(2f, 2, 2);
        [Header("Movement Player Settings")]
        /// <summary>
        /// Fuerza de la gravedad que se le transmite al Player
        /// </summary>
        [SerializeField, Range(0, 100f)]
        private float _gravity = 9.81f;
        /// <summary>
        /// Mascara de layers que el CustomFirstPerson filtrará para detectar la superficie sobre la que está caminando.
        /// </summary>
        [SerializeField]
        private LayerMask _groundCheckMask;
        /// <summary>
        /// Mascara de layers que el CustomFirstPerson filtrará a la hora de crear un disparo de movimiento.
        /// </summary>
        [SerializeField]
        private LayerMask _surfaceCheckMask;
        /// <summary>
        /// Time required to pass before being able to jump again. Set to 0f to instantly jump again
        /// </summary>
        [Tooltip("Time required to pass before being able to jump again. Set to 0f to instantly jump again"), SerializeField, Range(0, 1)]
        private float _jumpTimeout = 0.1f;
        /// <summary>
        /// Fuerza con la que repelerá el personaje si se desliza por una pendiente.
        /// </summary>
        [SerializeField, Range(0, 10f)]
        private float _slopeSlideSpeed = 5f;
        /// <summary>
        /// Time required to pass before entering the fall state. Useful for walking down stairs
        /// </summary>
        [Tooltip("Time required to pass before entering the fall state. Useful for walking down stairs"), SerializeField, Range(0, 1f)]
        private float _fallTimeout = 0.15f;
        /// <summary>
        /// La distáncia mínima, en metros, que hay que caer para realizar daño por caída.
        /// </summary>
        [SerializeField, Range(1, 10)]
        private float _minFallDamageDistanceRequired = 1;
        /// <summary>
        /// El mínimo de velocidad al impactar con el suelo para realizar daño por caída
        /// </summary>
        [SerializeField, Range(5,30)]
        private float _minFallDamageVelocity;
        /// <summary>
        /// This field is not serialized and is never assigned in this class, so it stays 0 and
        /// Damage always returns 0.
        /// </summary>
        private float _yVelocity;
        /// <summary>
        /// Modificador del daño de caída. El daño de caída es igual al resultado de la velocidad - _minFallDamageVelocity * FallDamageModifier
        /// </summary>
        [SerializeField, Range(0.1f, 10)]
        private float _fallDamageModifier = 1f;

        /// <summary>
        /// The footstep audio, jump animations and animation event have no default and stay null
        /// until assigned in the asset.
        /// </summary>
        [SerializeField]
        private AudioEventObjectDefinitionSO _footstepDirtAudioEvent;
        /// <summary>
        /// El tiempo mínimo entre cada Footstep audio.
        /// </summary>
        [SerializeField, Range(0, 3)]
        private float _footstepAudioIntervalTime = 0.4f;

        [SerializeField]
        private AnimationActionSO _jumpStartAnim;

        [SerializeField]
        private AnimationActionSO _JumpLoopAnim;

        [SerializeField]
        private AnimationActionSO _jumpFinishAnim;

        [SerializeField]
        private AnimationEventDefinitionSO _footstepAnimEvent;
        /// <summary>
        /// La distáncia, en metros, a partir de la que un audio de Footstep no es reproducido.
        /// </summary>
        [SerializeField, Range(1, 25)]
        private float _playerDistanceToCheckFootsteps = 6f;

        /// <summary>
        /// Curva de animación con la que se interpola el empuje hacia arriba del jugador al saltar. El eje Y de la 
        /// curva debe tener valores entre 0 y 1.
        /// </summary>
        [SerializeField]
        private AnimationCurve _jumpEffectCurve;
        #endregion
        #region Public Properties
        /// <summary>
        /// Damage is the impact speed above the threshold, scaled by the modifier. With a threshold
        /// of 10, a speed of 14 and a modifier of 1.5, the result is (14-10)*1.5 = 6, and speeds at
        /// or below the threshold give 0.
        /// </summary>
        private float Damage
        {
            get
            {
                return _yVelocity > _minFallDamageVelocity ? (_yVelocity - _minFallDamageVelocity) * _fallDamageModifier : 0;
            }
        }
        public float RotationSensitivity => _rotationSensitivity;
        public float CameraRotationSmoothness => _cameraRotationSmoothness;
        public int CameraXClamp => _cameraXClamp;
        public float SwayStep => _swayStep;
        public float SwayMaxStepDistance => _swayMaxStepDistance;
        public float SwayBobInterpolation => _swayBobInterpolation;
        public float SwayRotationStep => _swayRotationStep;
        public float SwayRotationMaxStep => _swayRotationMaxStep;
        public float SwayBobRotationInterpolation => _swayBobRotationInterpolation;
        public float CrouchSpeed => _crouchSpeed;
        public float CrouchingHeight => _crouchingHeight;
        public Vector3 CrouchingCenter => _crouchingCenter;
        public float PlayerCrouchChangeTime => _playerCrouchChangeTime;
        public float CrouchVignetteIntensity => _crouchVignetteIntensity;
        public float SpeedChangeRate => _speedChangeRate;
        public float WalkSpeedModifier => _walkSpeedModifier;
        public float SprintSpeedModifier => _sprintSpeedModifier;
        public float HeadBobSpeed => _headBobSpeed;
        public Vector3 BobTravelLimit => _bobTravelLimit;
        public Vector3 BobLimit => _bobLimit;
        public Vector3 BobRotationMul => _bobRotationMul;
        public float LeanRange => _leanRange;
        public float LeanSmoothing => _leanSmoothing;
        public float SprintChromaticAberrationIntensity => _sprintChromaticAberrationIntensity;
        public float SprintEffectTime => _sprintEffectTime;
        public float SprintHeadBobFrequencyModifier => _sprintHeadBobFrequencyModifier;
        public float Gravity => _gravity;
        public LayerMask GroundCheckMask => _groundCheckMask;
        public LayerMask SurfaceCheckMask => _surfaceCheckMask;
        public float JumpTimeout => _jumpTimeout;
        public AnimationCurve JumpEffectCurve => _jumpEffectCurve;
        public float FallTimeout => _fallTimeout;
        public float MinFallDamageDistanceRequired => _minFallDamageDistanceRequired;
        /// <summary>
        /// _minFallDamageVelocity has no initializer, so it is 0 until the inspector clamps it into
        /// its range of 5 to 30.
        /// </summary>
        public float MinFallDamageVelocity => _minFallDamageVelocity;
        /// <summary>
        /// The property name is spelled "Modifer"; callers must use it exactly as written.
        /// </summary>
        public float FallDamageModifer => _fallDamageModifier;
        public float SlopeSlideSpeed => _slopeSlideSpeed;
        public AudioEventObjectDefinitionSO FootstepDirtAudioEvent => _footstepDirtAudioEvent;
        public AnimationActionSO JumpStartAnim => _jumpStartAnim;
        public AnimationActionSO JumpLoopAnim => _JumpLoopAnim;
        public AnimationActionSO JumpFinishAnim => _jumpFinishAnim;
        public AnimationEventDefinitionSO FootstepAnimEvent => _footstepAnimEvent;
        public float PlayerDistanceToCheckFootsteps => _playerDistanceToCheckFootsteps;
        #endregion
    }
}
