#define LED_PIN 5
