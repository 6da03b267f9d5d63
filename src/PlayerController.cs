/*
 * Reads movement, jump and attack input through the generated input actions, moves the Rigidbody2D
 * in FixedUpdate, and handles attacking and being hit. Input callbacks only store state or set
 * animator triggers. FixedUpdate applies horizontal velocity and updates facing and ground state,
 * but stops early while paused, stunned, or after a loss or win. An attack press sets the animator
 * trigger, and PerformAttack does the hit test and spawns the slash. TakeHit knocks the player
 * back and disables the input map until EndHitStun re-enables it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
public class PlayerController : MonoBehaviour
{
    [Header("Movement Settings")]
    public float moveSpeed = 8f;
    public float jumpForce = 10f;
    public float groundCheckRadius = 0.2f;
    public float attackRange = 1f;
    public float attackHeight = 1f;
    public int attackDamage = 20;
    public float attackCooldown = 0.5f;

    [Header("Hit Reaction Settings")]
    public float knockbackForce = 5f;       // แรงถอยหลัง
    public float hitStunDuration = 0.3f;    // เวลาที่ห้ามควบคุม

    [Header("Slash Effect")]
    public GameObject slashPrefab;

    [Header("Ground Check")]
    public Transform groundCheck;
    public LayerMask groundLayer;

    [Header("Attack Settings")]
    public Transform attackPoint;
    public LayerMask enemyLayers;

    [Header("Pause Control")]
    public bool isPaused = false;

    private Rigidbody2D rb;
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private Vector2 movementInput;
    private bool isFacingRight = true;
    private bool isGrounded, wasGrounded;
    /// <summary>
    /// Starts far in the past so the first attack is never blocked by the cooldown.
    /// </summary>
    private float lastAttackTime = -999f;
    private InputSystem_Actions inputActions;
    private bool isGettingHit = false;

    private GameManager gameManager;
    private GameData gameData;
    private AudioManager audioManager;

    void Awake()
    {
        // Created in Awake because OnEnable, which subscribes to it, runs right after Awake and
        // before Start.
        inputActions = new InputSystem_Actions();

        audioManager = FindAnyObjectByType<AudioManager>();
    }

    void OnEnable()
    {
        // Handlers added here are removed in OnDisable, so disabling this component, as
        // PlayerHealth does on death, also stops input.
        inputActions.Player.Enable();
        inputActions.Player.Move.performed += OnMovePerformed;
        inputActions.Player.Move.canceled += OnMoveCanceled;
        inputActions.Player.Jump.performed += OnJumpPerformed;
        inputActions.Player.Attack.performed += OnAttackPerformed;
    }

    void OnDisable()
    {
        inputActions.Player.Move.performed -= OnMovePerformed;
        inputActions.Player.Move.canceled -= OnMoveCanceled;
        inputActions.Player.Jump.performed -= OnJumpPerformed;
        inputActions.Player.Attack.performed -= OnAttackPerformed;
        inputActions.Player.Disable();
    }

    void OnDestroy()
    {
        if (inputActions != null)
        {
            inputActions.Player.Disable();
            // Dispose frees the action asset's resources when the object is destroyed.
            inputActions.Dispose();
        }
    }

    void Start()
    {
        if (GameData.Instance == null)
        {
            GameObject obj = new GameObject("GameData");
            obj.AddComponent<GameData>();
            DontDestroyOnLoad(obj);
        }

        gameData = GameData.Instance;
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        gameManager = FindAnyObjectByType<GameManager>();
        // Runs after gameData is assigned, so when GameData exists its values replace the
        // inspector stats.
        ApplyUpgrades();
    }

    void FixedUpdate()
    {
        if (isPaused) return;
        if (gameManager != null && gameManager.IsGameOver()) return;
        // 🚫 ห้ามควบคุมระหว่างถูกโจมตี
        if (isGettingHit) return;

        // ห้ามควบคุมถ้าแพ้หรือชนะแล้ว
        if (gameManager.IsGameOver() || gameManager.IsGameWin())
        {
            return;
        }

        wasGrounded = isGrounded;
        // The player counts as grounded when any collider on the ground layer overlaps the small
        // circle at groundCheck.
        isGrounded = Physics2D.OverlapCircle(groundCheck.position, groundCheckRadius, groundLayer);
        // Only horizontal velocity comes from input; vertical velocity is kept, so gravity and
        // jumps are unaffected.
        rb.linearVelocity = new Vector2(movementInput.x * moveSpeed, rb.linearVelocity.y);

        if (movementInput.x > 0 && !isFacingRight)
        {
            Flip();
        }
        else if (movementInput.x < 0 && isFacingRight)
        {
            Flip();
        }
        animator.SetBool("IsRunning", Mathf.Abs(movementInput.x) > 0.01f);

        // The jump animation starts on the step the player leaves the ground and ends on the step
        // they land, whether they jumped or walked off an edge.
        if (!isGrounded && wasGrounded)
        {
            animator.SetBool("IsJumping", true);
        }
        else if (isGrounded && !wasGrounded)
        {
            animator.SetBool("IsJumping", false);
        }
    }

    private void OnMovePerformed(InputAction.CallbackContext context)
    {
        if (isPaused) return;
        movementInput = context.ReadValue<Vector2>();
    }

    private void OnMoveCanceled(InputAction.CallbackContext context)
    {
        if (isPaused) return;
        movementInput = Vector2.zero;
    }

    private void OnJumpPerformed(InputAction.CallbackContext context)
    {
        if (isPaused) return;
        // isGrounded holds the value from the last FixedUpdate, so a jump counts only if the
        // player was on the ground at that step.
        if (isGrounded && !isGettingHit)
        {
            audioManager.PlayJumpSound();
            // Jumping sets vertical velocity directly to jumpForce instead of adding force, so
            // jump height does not depend on the previous vertical speed.
            rb.linearVelocity = new Vector2(rb.linearVelocity.x, jumpForce);
        }
    }

    private void OnAttackPerformed(InputAction.CallbackContext context)
    {
        if (isPaused) return;
        if (gameManager != null && gameManager.IsGameOver()) return;
        if (isGettingHit) return; // 🚫 ห้ามโจมตีขณะถูกโจมตี

        // Example: with a 0.5 cooldown, a press at 3.2 after one at 2.9 is dropped, since only 0.3
        // seconds have passed.
        if (Time.time - lastAttackTime < attackCooldown)
        {
            return;
        }

        lastAttackTime = Time.time;
        // This only starts the animation; damage is dealt in PerformAttack.
        animator.SetTrigger("IsAttacking");
    }

    public void PerformAttack()
    {
        if (attackPoint == null)
        {
            return;
        }

        float direction = isFacingRight ? 1f : -1f;
        // The box is shifted half its width in the facing direction, so its near edge sits on
        // attackPoint; with attackRange 1, the centre is 0.5 units ahead.
        Vector2 attackPos = (Vector2)attackPoint.position + Vector2.right * direction * (attackRange / 2f);
        Vector2 boxSize = new Vector2(attackRange, attackHeight);

        Collider2D[] hitEnemies = Physics2D.OverlapBoxAll(attackPos, boxSize, 0f, enemyLayers);

        // Only colliders with a BossController take damage; other colliders in enemyLayers are
        // ignored.
        foreach (Collider2D enemy in hitEnemies)
        {
            if (enemy.GetComponent<BossController>() is BossController boss)
            {
                boss.TakeDamage(attackDamage);
            }
        }

        if (slashPrefab != null)
        {
            float slashOffsetX = 0.5f; // ระยะห่างจาก attackPoint

            Vector3 spawnPosition = attackPoint.position + new Vector3(slashOffsetX * direction, 0, 0);
            GameObject slash = Instantiate(slashPrefab, spawnPosition, Quaternion.identity);

            // พลิกภาพแบบ Scale.X เท่านั้น (ไม่พลิก position)
            Vector3 slashScale = slash.transform.localScale;
            // The slash's X scale is made positive or negative from the facing direction, using
            // its absolute value so the prefab's own sign does not matter.
            slashScale.x = isFacingRight ? Mathf.Abs(slashScale.x) : -Mathf.Abs(slashScale.x);
            slash.transform.localScale = slashScale;
        }
    }

    public void TakeHit(Vector2 attackerPosition)
    {
        // A hit that arrives during hit stun is ignored.
        if (isGettingHit) return;

        isGettingHit = true;
        animator.SetTrigger("IsHit");
        ResetMovementInput();

        // คำนวณทิศทางกระเด็น
        Vector2 hitDirection = transform.position.x > attackerPosition.x
            ? Vector2.right
            : Vector2.left;

        // รีเซ็ต velocity ก่อนกระเด็น
        rb.linearVelocity = Vector2.zero;

        // The player is pushed right if they are to the right of the attacker and left otherwise,
        // including at equal x. Velocity is zeroed first so the impulse is not added to existing
        // motion.
        rb.AddForce(hitDirection * knockbackForce, ForceMode2D.Impulse);

        // ปิด input ชั่วคราว
        inputActions.Player.Disable();

        // เริ่ม coroutine กระพริบ (ไม่มีการหมุน)
        StartCoroutine(BlinkEffect());

        // EndHitStun clears the stun flag and re-enables input after hitStunDuration seconds of
        // scaled time.
        Invoke(nameof(EndHitStun), hitStunDuration);
    }

    private System.Collections.IEnumerator BlinkEffect()
    {
        float blinkInterval = 0.1f;
        float timer = 0f;

        // Example: with a 0.3 duration and a 0.1 interval, the loop runs at timer 0 and 0.2, so
        // the sprite blinks twice over about 0.4 seconds.
        while (timer < hitStunDuration)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.enabled = false;
            }

            yield return new WaitForSeconds(blinkInterval);

            if (spriteRenderer != null)
            {
                spriteRenderer.enabled = true;
            }

            yield return new WaitForSeconds(blinkInterval);

            timer += blinkInterval * 2f;
        }

        // ให้แน่ใจว่า sprite กลับมาแสดง
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = true;
        }
    }

    private void EndHitStun()
    {
        isGettingHit = false;
        inputActions.Player.Enable();
    }

    void Flip()
    {
        isFacingRight = !isFacingRight;
        Vector3 scale = transform.localScale;
        // Negating the X scale mirrors the player and everything parented under it.
        scale.x *= -1;
        transform.localScale = scale;
    }

    void OnDrawGizmosSelected()
    {
        if (groundCheck != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(groundCheck.position, groundCheckRadius);
        }

        if (attackPoint != null)
        {
            Gizmos.color = Color.yellow;

            // Outside play mode the box is drawn on the left side, because the condition needs
            // Application.isPlaying to be true before isFacingRight is used.
            float direction = Application.isPlaying && isFacingRight ? 1f : -1f;
            Vector2 attackPos = (Vector2)attackPoint.position + Vector2.right * direction * (attackRange / 2f);
            Vector2 boxSize = new Vector2(attackRange, attackHeight);

            Gizmos.DrawWireCube(attackPos, boxSize);
        }
    }

    public void ResetMovementInput()
    {
        movementInput = Vector2.zero;
    }

    public void ApplyUpgrades()
    {
        if (gameData != null)
        {
            // Stats are replaced by the values GameData returns, not added to the current ones.
            attackDamage = gameData.GetAttackDamage();
            moveSpeed = gameData.GetMoveSpeed();
            jumpForce = gameData.GetJumpForce();
        }
    }
}
