using UnityEngine;
using UnityEngine.InputSystem; // Thêm thư viện này để đọc tín hiệu phím

public class ShopInteractable : MonoBehaviour
{
    [Header("UI & References")]
    [SerializeField] private GameObject shopUI;           // Kéo ShopPanel vào đây
    [SerializeField] private GameObject pressEIndicator;  // Kéo icon "E" vào đây
    [SerializeField] private MonoBehaviour playerMovementScript; // Kéo script di chuyển của nhân vật vào đây
    
    private bool isPlayerInRange;
    private bool isShopOpen;
    private InputSystem_Actions inputActions;

    private void Awake()
    {
        // Khởi tạo bộ điều khiển phím
        inputActions = new InputSystem_Actions(); 
    }

    private void OnEnable()
    {
        // Bật lắng nghe phím
        inputActions.Player.Enable();
        inputActions.Player.Interact.performed += OnInteract;
        inputActions.Player.Cancel.performed += OnCancel;
    }

    private void OnDisable()
    {
        // Dọn dẹp sự kiện khi tắt shop để không bị lag game
        inputActions.Player.Interact.performed -= OnInteract;
        inputActions.Player.Cancel.performed -= OnCancel;
        inputActions.Player.Disable();
    }

    private void OnDestroy()
    {
        inputActions.Dispose();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isPlayerInRange = true;
            pressEIndicator?.SetActive(true); // Hiện chữ "Nhấn E"
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isPlayerInRange = false;
            pressEIndicator?.SetActive(false); // Ẩn chữ "Nhấn E"
            
            if (isShopOpen) 
            {
                CloseShop(); // Nếu lỡ đi ra khỏi map khi đang mở shop thì tự đóng
            }
        }
    }

    // Hàm này sẽ chạy khi bạn bấm phím E
    private void OnInteract(InputAction.CallbackContext context)
    {
        if (isPlayerInRange && !isShopOpen)
        {
            Debug.Log("Press open shop"); 
            OpenShop();
        }
    }

    // Hàm này sẽ chạy khi bạn bấm ESC
    private void OnCancel(InputAction.CallbackContext context)
    {
        if (isShopOpen)
        {
            CloseShop();
        }
    }

    private void OpenShop()
    {
        isShopOpen = true;
        shopUI?.SetActive(true);
        pressEIndicator?.SetActive(false); // Tắt chữ "Nhấn E" đi cho đỡ rối

        // Khóa nhân vật lại
        if (playerMovementScript != null) playerMovementScript.enabled = false;
        
        // Đóng băng TOÀN BỘ thời gian trên màn hình (Tạm dừng Monster và Player)
        Time.timeScale = 0f; 
        
        // Hiện chuột lên để người chơi click vào shop
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    private void CloseShop()
    {
        isShopOpen = false;
        shopUI?.SetActive(false);

        // Mở khóa nhân vật lại
        if (playerMovementScript != null) playerMovementScript.enabled = true;

        // Rã đông thời gian
        Time.timeScale = 1f; 
    }
}
